/*
 * Custom balloon content for a taskbar icon. It records in UserResponsePopmsg whether the user
 * pressed confirm, and both the confirm button and the close image ask the parent taskbar icon to
 * close the balloon. The host reads UserResponsePopmsg and the delay combo box after this control
 * unloads, so confirm must set the flag before closing. When a fade-out completes, the enclosing
 * Popup is closed directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using DrPowerCommonLib;
using Hardcodet.Wpf.TaskbarNotification;

namespace DrPowerNotify
{
    /// <summary>
    /// Interaction logic for DrPowerPopup.xaml
    /// </summary>
    public partial class DrPowerPopup : UserControl
    {
        /// <summary>
        /// Defaults to 0 through the metadata; nothing in this class changes it.
        /// </summary>
        public static readonly DependencyProperty ClickCountProperty =
            DependencyProperty.Register("ClickCount", typeof(int), typeof(DrPowerPopup),
            new FrameworkPropertyMetadata(0) { });

        /// <summary>
        /// Registered without metadata, so its default is the bool default, false.
        /// </summary>
        public static readonly DependencyProperty UserResponsePopmsgProperty =
            DependencyProperty.Register("UserResponsePopmsg", typeof(bool), typeof(DrPowerPopup));

        public int ClickCount
        {
            get { return (int)this.GetValue(DrPowerPopup.ClickCountProperty); }
            set
            {
                this.SetValue(DrPowerPopup.ClickCountProperty, value);
            }
        }

        public bool UserResponsePopmsg
        {
            get { return (bool)this.GetValue(UserResponsePopmsgProperty); }
            set
            {
                this.SetValue(UserResponsePopmsgProperty, value);
            }
        }

        public DrPowerPopup()
        {
            InitializeComponent();
            // An unanswered popup therefore reads as dismissed until confirm is pressed.
            UserResponsePopmsg = false;
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseThisPopMessageWindow();
        }

        private void CloseThisPopMessageWindow()
        {
            // Finds the TaskbarIcon hosting this control as a custom balloon; it only has one
            // while the control is shown that way.
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb.CloseBalloon();
        }

        private void OnConfirmButtonClick(object sender, RoutedEventArgs e)
        {
            // Set before closing because closing unloads the control, and the host's Unloaded
            // handler reads this flag.
            UserResponsePopmsg = true;
            CloseThisPopMessageWindow();
        }
        
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // Assumes the direct parent is a Popup; any other parent makes the cast throw.
            Popup pp = (Popup)this.Parent;
            pp.IsOpen = false;
        }
    }
}
