// Stand-in for the phone runtime (message boxes, launcher, power, screen size); no part of the
// app.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Microsoft.Xna.Framework.GamerServices {
    /// <summary>
    /// Imitates the phone's message box, launcher, power and display APIs: a message box waits in
    /// Guide until AnswerMessageBox completes it, launched URIs are only recorded, and power-saving
    /// mode, scale factor and zoom are plain settable values.
    /// </summary>
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    /// <summary>
    /// An open message box; it completes when it is answered.
    /// </summary>
    public class MessageBoxRequest : IAsyncResult {
        private readonly AsyncCallback _callback;
        private readonly ManualResetEvent _answered = new ManualResetEvent(false);

        public string Title { get; }
        public string Text { get; }
        public IList<string> Buttons { get; }
        public MessageBoxIcon Icon { get; }
        public int? Answer { get; private set; }
        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle { get { return _answered; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get; private set; }

        internal MessageBoxRequest(string title, string text, IEnumerable<string> buttons, MessageBoxIcon icon, AsyncCallback callback, object state) {
            Title = title;
            Text = text;
            Buttons = buttons.ToList();
            Icon = icon;
            _callback = callback;
            AsyncState = state;
        }

        internal void Complete(int? answer) {
            Answer = answer;
            IsCompleted = true;
            _answered.Set();
            if (_callback != null) {
                _callback(this);
            }
        }
    }

    public static class Guide {
        /// <summary>
        /// The box that waits for an answer, or null.
        /// </summary>
        public static MessageBoxRequest OpenMessageBox { get; private set; }

        /// <summary>
        /// Unlike the phone's Guide, nothing is shown on screen and focusButton is ignored; the box
        /// stays open until AnswerMessageBox is called.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state) {
            OpenMessageBox = new MessageBoxRequest(title, text, buttons, icon, callback, state);
            return OpenMessageBox;
        }

        public static int? EndShowMessageBox(IAsyncResult result) {
            result.AsyncWaitHandle.WaitOne();
            return ((MessageBoxRequest)result).Answer;
        }

        /// <summary>
        /// The user taps button N of the open box, or dismisses it with null.
        /// </summary>
        public static void AnswerMessageBox(int? button) {
            MessageBoxRequest request = OpenMessageBox;
            OpenMessageBox = null;
            request.Complete(button);
        }
    }
}

namespace Windows.System {
    public static class Launcher {
        /// <summary>
        /// Every URI launched, in order.
        /// </summary>
        public static List<Uri> LaunchedUris = new List<Uri>();

        public static Task<bool> LaunchUriAsync(Uri uri) {
            LaunchedUris.Add(uri);
            return Task.FromResult(true);
        }
    }
}

namespace Windows.Phone.System.Power {
    public enum PowerSavingMode { Off, On }

    public static class PowerManager {
        public static PowerSavingMode PowerSavingMode;
    }
}

namespace ScreenSizeSupport {
    public class DisplayInformationEx {
        public static DisplayInformationEx Default { get; } = new DisplayInformationEx();

        public double AbsoluteScaleFactorBeforeNormalizing = 1;
    }

    public class ZoomBox : ContentControl {
        public double ZoomFactor { get; set; } = 1;
    }
}
