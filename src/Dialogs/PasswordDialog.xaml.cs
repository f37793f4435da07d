/*
 * Modal dialog that collects a password and manages the mouse cursor around it. The constructor
 * clears any override cursor so the user sees a normal pointer while typing. OK sets DialogResult
 * and copies the entered text into Password before closing. Cancel closes and leaves Password
 * null. Both buttons set the wait cursor before closing, so the caller resumes under a wait
 * cursor. The cursor helpers re-run themselves on the dialog's dispatcher when called from another
 * thread.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace AutoMate.Importing.Dialogs
{
    /// <summary>
    /// Interaction logic for PasswordDialog.xaml
    /// </summary>
    public partial class PasswordDialog
    {
        /// <summary>
        /// Stays null unless OK is clicked; callers read it after ShowDialog returns.
        /// </summary>
        public string Password = null;
        public PasswordDialog()
        {
            InitializeComponent();
            SetDefaultCursor();
        }

        delegate void SetWaitCursorDelegate();

        private void SetWaitCursor()
        {
            if (CheckAccess())
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetWaitCursorDelegate(SetWaitCursor));
            }
        }

        delegate void SetDefaultCursorDelegate();

        private void SetDefaultCursor()
        {
            if (CheckAccess())
            {
                Mouse.OverrideCursor = null;
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetDefaultCursorDelegate(SetDefaultCursor));
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Password = txtPassword.Password;
            SetWaitCursor();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset here, so ShowDialog returns false to the caller.
            SetWaitCursor();
            Close();
        }
    }
}
