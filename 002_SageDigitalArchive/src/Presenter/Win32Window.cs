/*
 * Wraps a raw window handle as an IWin32Window so Windows Forms can take it as an owner window.
 */
using System;

namespace Sage.DigitalArchive.Presenter
{
    internal class Win32Window : System.Windows.Forms.IWin32Window
    {
        private IntPtr _hWnd;

        public Win32Window(IntPtr hWnd)
        {
            _hWnd = hWnd;
        }

        IntPtr System.Windows.Forms.IWin32Window.Handle
        {
            get { return _hWnd; }
        }
    }
}
