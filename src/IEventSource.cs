/*
 * Declares COM-visible delegates and an IDispatch event interface that report the start of parsing
 * and its progress as a current value out of a maximum.
 */
using System;
using System.Runtime.InteropServices;

namespace MSOffice
{
    [ComVisible(true)]
    public delegate void ParseStartDelegate();
    /// <summary>
    /// Has the same (current, max) shape as NotifyProgress, so a handler can be wired to either.
    /// </summary>
    [ComVisible(true)]
    public delegate void NotifyProgressDelegate(int current, int max);

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("0BE787AA-57F0-4c10-B81E-C3B888F903B8")]
    public interface IEventSource
    {
        /// <summary>
        /// 解析の開始が報告されます。
        /// </summary>
        [DispId(1)]
        void StartEvent();
        /// <summary>
        /// 解析の進捗が報告されます。
        /// </summary>
        /// <param name="current">現在の値</param>
        /// <param name="max">最大値</param>
        [DispId(2)]
        void NotifyProgress(Int32 current, Int32 max);

    }
}
