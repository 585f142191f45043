/*
 * Extends the WPF TextBox with a public ErrorBox reference and a PasswordChar that only this
 * assembly can set.
 */
using melleVan.Wizzard;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.CustomUserControls
{
    class TextBoxWithErrorBox : TextBox
    {
        public ErrorBox MyErrorBox;
        public char PasswordChar
        {
            get; internal set;
        }
    }
}
