/*
 * Stand-in for a phone's alert dialog and action sheet: what Page.DisplayAlert and
 * Page.DisplayActionSheet asked for, open until answered through Answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace XamarinFormsPlatform
{
    public class Alert
    {
        private readonly AlertArguments _alert;
        private readonly ActionSheetArguments _actionSheet;

        internal Alert(AlertArguments alert)
        {
            _alert = alert;
            Title = alert.Title;
            Message = alert.Message;
            Accept = alert.Accept;
            Cancel = alert.Cancel;
            Buttons = new[] { Accept, Cancel }.Where(button => button != null).ToList();
        }

        internal Alert(ActionSheetArguments actionSheet)
        {
            _actionSheet = actionSheet;
            Title = actionSheet.Title;
            Cancel = actionSheet.Cancel;
            Destruction = actionSheet.Destruction;
            Buttons = new[] { Destruction }.Concat(actionSheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { Cancel })
                .Where(button => button != null).ToList();
        }

        public string Title { get; }

        public string Message { get; }

        public string Accept { get; }

        public string Cancel { get; }

        public string Destruction { get; }

        /// <summary>
        /// The buttons as shown, top to bottom.
        /// </summary>
        public IReadOnlyList<string> Buttons { get; }

        public bool IsActionSheet => _actionSheet != null;

        /// <summary>
        /// The button chosen, null while the alert is open.
        /// </summary>
        public string Choice { get; private set; }

        public bool IsOpen => Choice == null;

        /// <summary>
        /// Closes the alert with a button: "ok" (the accept button, or the only one), "cancel", or a
        /// button's text (any case). DisplayAlert returns true for the accept button, DisplayActionSheet the text.
        /// </summary>
        public void Answer(string choice)
        {
            string button = choice == "ok" ? Accept ?? Cancel
                : choice == "cancel" ? Cancel
                : Buttons.FirstOrDefault(b => string.Equals(b, choice, StringComparison.OrdinalIgnoreCase));
            if (!IsOpen || button == null)
                throw new ArgumentException($"The alert has no button \"{choice}\" to choose.");
            Choice = button;
            if (_alert != null)
                _alert.SetResult(button == Accept);
            else
                _actionSheet.SetResult(button);
        }
    }
}
