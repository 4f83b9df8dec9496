/*
 * Shows Text in a read-only TextBlock and swaps in a TextBox built from the TextBoxTemplate
 * resource when IsReadOnly turns false, swapping back when it turns true. On load the box takes
 * focus and selects all its text. When IsAutomatic is true, losing focus or pressing Enter calls
 * TextModifyComplete, which raises the bubbling OnTextModifyComplete event with
 * LostFocusEventArgs. If a handler sets IsTrue to false, the control stays in edit mode; otherwise
 * it returns to display mode and, when IsModifyAllow is false, restores the text saved on entering
 * edit mode. IsReadOnlyChanged and TextChanged pass the dependency property callbacks on as
 * instance events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuadeRia.Common.Helpers;

namespace QuadeRia.Controls
{
    public partial class EditorTextBlock
    {
        /// <summary>
        /// Text as it was when edit mode was entered; restored when a finished edit is not allowed.
        /// </summary>
        private string OldText;

        public event PropertyChangedCallback IsReadOnlyChanged;

        /// <summary>
        /// Static callback shared by all instances; it forwards the change to the instance's
        /// IsReadOnlyChanged subscribers, which include this control's own template swap.
        /// </summary>
        protected static PropertyChangedCallback DefaultIsReadOnlyChangedCallback =
            (d, e) =>
            {
                var editor = d as EditorTextBlock;
                if (editor != null && editor.IsReadOnlyChanged != null)
                    editor.IsReadOnlyChanged(d, e);
            };

        public bool IsReadOnly
        {
            get { return (bool) GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the control starts in display mode; two-way so bound sources see
        /// the switches that TextModifyComplete makes.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly",
                typeof (bool),
                typeof (EditorTextBlock),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
                    FrameworkPropertyMetadataOptions.Journal,
                    DefaultIsReadOnlyChangedCallback));

        public event PropertyChangedCallback TextChanged;

        protected static PropertyChangedCallback DefaultTextChangedCallback =
            (d, e) =>
            {
                var editor = d as EditorTextBlock;
                if (editor != null && editor.TextChanged != null)
                    editor.TextChanged(d, e);
            };

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                typeof (string),
                typeof (EditorTextBlock),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
                    FrameworkPropertyMetadataOptions.Journal,
                    DefaultTextChangedCallback));

        /// <summary>
        /// Bubbles, so handlers on any ancestor can reject the edit through IsTrue.
        /// </summary>
        public static readonly RoutedEvent OnTextModifyCompleteEvent =
            EventManager.RegisterRoutedEvent("OnTextModifyComplete",
                RoutingStrategy.Bubble,
                typeof (ValueChanged),
                typeof (EditorTextBlock));

        public event ValueChanged OnTextModifyComplete
        {
            add { AddHandler(OnTextModifyCompleteEvent, value); }
            remove { RemoveHandler(OnTextModifyCompleteEvent, value); }
        }

        /// <summary>
        /// Starts IsTrue at isTrue and lets handlers clear it; the result is the IsTrue value left
        /// after all handlers ran.
        /// </summary>
        private bool RaiseOnTextModifyCompleteEvent(object newValue, bool isTrue)
        {
            var arg = new LostFocusEventArgs(OnTextModifyCompleteEvent, this);
            arg.IsTrue = isTrue;
            arg.NewValue = newValue;
            RaiseEvent(arg);
            return arg == null || arg.IsTrue;
        }

        /// <summary>
        /// When false at the end of an accepted edit, Text reverts to OldText and the flag resets
        /// to true, so it blocks a single edit only.
        /// </summary>
        public static readonly DependencyProperty IsModifyAllowProperty =
            DependencyProperty.Register("IsModifyAllow",
                typeof (bool),
                typeof (EditorTextBlock),
                new UIPropertyMetadata(true));

        public bool IsModifyAllow
        {
            get { return (bool) GetValue(IsModifyAllowProperty); }
            set { SetValue(IsModifyAllowProperty, value); }
        }

        public static readonly DependencyProperty TextBoxHorizontalAlignmentProperty =
            DependencyProperty.Register("TextBoxHorizontalAlignment",
                typeof(HorizontalAlignment),
                typeof(EditorTextBlock),
                new FrameworkPropertyMetadata(HorizontalAlignment.Left));
        
        public HorizontalAlignment TextBoxHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TextBoxHorizontalAlignmentProperty); }
            set { SetValue(TextBoxHorizontalAlignmentProperty, value); }
        }

        public static readonly DependencyProperty TextBoxVerticalAlignmentProperty =
            DependencyProperty.Register("TextBoxVerticalAlignment",
                typeof(VerticalAlignment),
                typeof(EditorTextBlock),
                new FrameworkPropertyMetadata(VerticalAlignment.Center));

        public VerticalAlignment TextBoxVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(TextBoxVerticalAlignmentProperty); }
            set { SetValue(TextBoxVerticalAlignmentProperty, value); }
        }
    

public static readonly DependencyProperty TextBlockHorizontalAlignmentProperty =
            DependencyProperty.Register("TextBlockHorizontalAlignment",
                typeof(HorizontalAlignment),
                typeof(EditorTextBlock),
                new FrameworkPropertyMetadata(HorizontalAlignment.Center));

        public HorizontalAlignment TextBlockHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TextBlockHorizontalAlignmentProperty); }
            set { SetValue(TextBlockHorizontalAlignmentProperty, value); }
        }

        public static readonly DependencyProperty TextBlockVerticalAlignmentProperty =
            DependencyProperty.Register("TextBlockVerticalAlignment",
                typeof(VerticalAlignment),
                typeof(EditorTextBlock),
                new FrameworkPropertyMetadata(VerticalAlignment.Center));

        public VerticalAlignment TextBlockVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(TextBlockVerticalAlignmentProperty); }
            set { SetValue(TextBlockVerticalAlignmentProperty, value); }
        }


        public static readonly DependencyProperty ContentPaddingProperty =
            DependencyProperty.Register("ContentPadding",
                typeof(Thickness),
                typeof(EditorTextBlock),
                new FrameworkPropertyMetadata(new Thickness(1, 1, 1, 1)));

        public Thickness ContentPadding
        {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }

        /// <summary>
        /// When false, neither losing focus nor Enter ends the edit; the owner must set IsReadOnly
        /// itself.
        /// </summary>
        public static readonly DependencyProperty IsAutomaticProperty =
            DependencyProperty.Register("IsAutomatic",
                typeof (bool),
                typeof (EditorTextBlock),
                new FrameworkPropertyMetadata(true));
        
        public bool IsAutomatic
        {
            get { return (bool)GetValue(IsAutomaticProperty); }
            set { SetValue(IsAutomaticProperty, value); }
        }

        public EditorTextBlock()
        {
            InitializeComponent();
            IsReadOnlyChanged+= new PropertyChangedCallback(EditorTextBlock_IsReadOnlyChanged);
        }

        /// <summary>
        /// Display mode is built here because the default IsReadOnly value of true never raises the
        /// change callback.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var tp = TryFindResource("TextBlockTemplate") as ControlTemplate;
            if (tp != null)
            {
                // LoadContent builds a new element tree each time, so every mode switch replaces
                // the content with fresh controls.
                this.Content = tp.LoadContent();
            }
        }

        /// <summary>
        /// OldText is recorded only when the TextBox template is found and loaded.
        /// </summary>
        private void EditorTextBlock_IsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!IsReadOnly)
            {
                var tp = TryFindResource("TextBoxTemplate") as ControlTemplate;
                if (tp != null)
                {
                    this.Content = tp.LoadContent();
                    OldText = Text;
                }
            }
            else
            {
                var tp = TryFindResource("TextBlockTemplate") as ControlTemplate;
                if (tp != null)
                {
                    this.Content = tp.LoadContent();
                }
            }
        }

        /// <summary>
        /// Returns false when a handler rejects the text: edit mode stays and the box is refocused.
        /// Otherwise it switches to display mode, which replaces the TextBox. Example: with
        /// IsModifyAllow false, OldText "abc" and "abd" typed, the event reports "abd" and Text
        /// then returns to "abc".
        /// </summary>
        bool TextModifyComplete(TextBox tb)
        {
            bool valid = true;
            if (!RaiseOnTextModifyCompleteEvent(Text, true))
            {
                valid = false;
                // IsReadOnly is already false here, so no callback fires and the same TextBox
                // stays in place.
                IsReadOnly = false;
                if(tb != null)
                    tb.Focus();
            }
            else
            {
                IsReadOnly = true;
                if (!IsModifyAllow)
                {
                    Text = OldText;
                    IsModifyAllow = true;
                }
            }
            return valid;
        }
        
        /// <summary>
        /// Runs for each new TextBox, so entering edit mode selects all existing text to be
        /// overwritten.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb != null)
            {
                tb.Focus();
                tb.SelectAll();
                Keyboard.Focus(tb);
            }
        }

        /// <summary>
        /// Losing focus ends the edit as Enter does, unless IsAutomatic is false.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsAutomatic)
                return;
            var tb = sender as TextBox;
            if (tb != null)
            {
                TextModifyComplete(tb);
            }
        }
        
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (!IsAutomatic)
                    return;
                var tb = sender as TextBox;
                if (tb != null)
                {
                    // TextBox Text updates its source on lost focus by default, so Enter pushes
                    // the typed text into Text before the event reports it.
                    tb.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    TextModifyComplete(tb);
                }
            }
        }
    }

    /// <summary>
    /// Carries the edited value and the accept flag through OnTextModifyComplete; IsTrue is false
    /// unless set.
    /// </summary>
    public class LostFocusEventArgs : RoutedEventArgs
    {
        private object newValue;
        public object NewValue
        {
            get { return newValue; }
            set {newValue = value; }
        }

        private bool isTrue = false;
        public bool IsTrue
        {
            get { return isTrue; }
            set { isTrue = value; }
        }

        public LostFocusEventArgs()
        {
        }
        public LostFocusEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
        /// <summary>
        /// The second argument becomes the event source.
        /// </summary>
        public LostFocusEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

}
