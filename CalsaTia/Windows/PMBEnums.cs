/*
 * Declares the icon, button set and result choices for the app's message box.
 */
using System.Windows;
using System.Windows.Controls;


namespace CalsaTia.Windows
{
    public enum PMBIcons { None, Error, Warning, Notification, Information, Question };
    public enum PMBButtons { OK, YesNo, Cancel, OKCancel, YesNoCancel };
    public enum PMBResult { OK, Yes, No, Cancel };
}
