// Stand-in for the few Windows Forms members the game calls; .NET on Linux has no Windows Forms, so no window is ever a Forms control.
using System;

namespace System.Windows.Forms
{
    public enum FormBorderStyle
    {
        FixedDialog,
        Sizable,
    }

    public class Control
    {
        /// <summary>No native window here belongs to a Forms control, so this is always null.</summary>
        public static Control FromHandle(IntPtr handle)
        {
            return null;
        }

        /// <summary>Controls here have no parents, so the form is the control itself if it is one.</summary>
        public Form FindForm()
        {
            return this as Form;
        }
    }

    public static class Clipboard
    {
        /// <summary>There is no Windows clipboard here, so it never holds text.</summary>
        public static string GetText()
        {
            return "";
        }
    }

    public class Form : Control
    {
        public FormBorderStyle FormBorderStyle { get; set; } = FormBorderStyle.Sizable;
    }
}
