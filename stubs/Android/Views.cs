// Stand-in for Xamarin.Android (Android.Views, Android.Widget, Android.Text, Android.Graphics): views without drawing. Host hooks: ViewGroup.Children, View.Id, View.PerformClick().
using System;
using System.Collections.Generic;

namespace Android.Views
{
    public class View
    {
        public int Id { get; set; }

        public event EventHandler Click;

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public class ViewGroup : View
    {
        public IList<View> Children { get; } = new List<View>();
    }

    public class MotionEvent
    {
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        string text = string.Empty;

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? string.Empty;
                // In this stub the event args carry no text, start or counts, unlike Xamarin's
                // TextChangedEventArgs; handlers must read Text from the view.
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs());
            }
        }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public void ClearComposingText()
        {
        }
    }

    public class EditText : TextView
    {
        // Nothing shows a selection here.
        public void SelectAll()
        {
        }
    }

    public class Button : TextView
    {
    }

    public class CheckBox : Button
    {
        public bool Checked { get; set; }

        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Graphics
{
    static class NamespaceMarker
    {
    }
}
