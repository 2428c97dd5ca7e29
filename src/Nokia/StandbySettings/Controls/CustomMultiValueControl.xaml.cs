using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Nokia.StandbySettings.Controls
{
    /// <summary>
    /// A header, a list picker of MultiValueItems and an info text that follows the selected item.
    /// </summary>
    public partial class CustomMultiValueControl : UserControl
    {
        /// <summary>
        /// The item that Initialize() selected; GetChanges reports a selection that differs from it.
        /// </summary>
        private MultiValueItem _initialItem;

        public CustomMultiValueControl()
        {
            InitializeComponent();
            Items.CollectionChanged += Items_CollectionChanged;
        }

        /// <summary>
        /// Raised with the selected item, or with null when nothing is selected.
        /// </summary>
        public event EventHandler<MultiValueEventArgs> SelectionChanged;

        public ObservableCollection<MultiValueItem> Items { get; } = new ObservableCollection<MultiValueItem>();

        /// <summary>
        /// The value of the item that Initialize() selects.
        /// </summary>
        public int InitItemValue { get; set; }

        public string HeaderText
        {
            get { return Header.Text; }
            set { Header.Text = value; }
        }

        public void Initialize()
        {
            _initialItem = Items.FirstOrDefault(item => item.Value == InitItemValue);
            MultiValue.SelectedItem = _initialItem;
            UpdateInfoText();
        }

        public void UpdateInfoText()
        {
            MultiValueItem item = MultiValue.SelectedItem as MultiValueItem;
            InfoTextBlock.Text = item != null ? item.InfoText : "";
        }

        /// <summary>
        /// Adds string.Format(format, control name, item name) when the selection differs from the
        /// one that Initialize() made.
        /// </summary>
        public void GetChanges(string format, List<string> changes)
        {
            MultiValueItem item = MultiValue.SelectedItem as MultiValueItem;
            if (item != null && item != _initialItem)
            {
                changes.Add(string.Format(format, Name, item.Name));
            }
        }

        /// <summary>
        /// The picker shows the same items in the same order.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                MultiValue.Items.Clear();
            }
            else
            {
                MultiValue.Items.Insert(e.NewStartingIndex, e.NewItems[0]);
            }
        }

        private void MultiValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateInfoText();
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new MultiValueEventArgs(MultiValue.SelectedItem as MultiValueItem));
            }
        }
    }

    /// <summary>
    /// One choice of a CustomMultiValueControl: Name is reported to analytics, Text is shown, Value
    /// is what the choice means, and InfoText is shown under the picker while it is selected.
    /// </summary>
    public class MultiValueItem
    {
        public MultiValueItem(string name, string text, int value, string infoText)
        {
            Name = name;
            Text = text;
            Value = value;
            InfoText = infoText;
        }

        public string Name { get; private set; }
        public string Text { get; private set; }
        public int Value { get; private set; }
        public string InfoText { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class MultiValueEventArgs : EventArgs
    {
        public MultiValueEventArgs(MultiValueItem item)
        {
            Item = item;
        }

        public MultiValueItem Item { get; private set; }
    }
}
