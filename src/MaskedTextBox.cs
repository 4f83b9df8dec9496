/*
 * Restricts and normalizes the text of a WPF TextBox according to MaskType. Typed characters,
 * pastes and Backspace/Delete are checked before they change Text: GetProposedText builds the text
 * that would result, and ValidateValue tests it against a per-mask regular expression, the
 * MinValue/MaxValue limits and a MaxLength counted in Encoding.Default bytes. After a change,
 * OnTextChanged reshapes the text. Empty numeric text becomes "0" unless IsNullable, a lone "-"
 * becomes "-1", and decimals are rounded to the NumberFormat "total.decimals" scale; OnLostFocus
 * finishes the clean-up when focus leaves. latestText is the state shared between changes, holding
 * the last text that fit MaxLength so overlong text can be rolled back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using System.ComponentModel;

using System.Text.RegularExpressions;
using QuadeRia.Common.Helpers;
using System.Threading;


namespace QuadeRia.Controls
{
    #region MaskedTextBox
    /// <summary>
    /// 定制MaskedTextBox 增加了改设置模式，用以设置数字模式下的功能
    /// 1、增加了selectall,不能通过设置属性设置该属性
    /// </summary>
    public class MaskedTextBox : TextBox
    {
        /// <summary>
        /// SelectAll is queued on the Dispatcher instead of called directly, so it runs after the
        /// current focus and input processing has finished, including any caret placement from the
        /// click that gave focus.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            this.Dispatcher.BeginInvoke(new System.Action(
                  () =>
                  {
                      this.SelectAll();
                  }));
        }

        /// <summary>
        /// 构造函数:
        /// 修改粘贴的事件响应
        /// </summary>
        public MaskedTextBox()
        {
            // This paste check is registered for every MaskType, NormalString included, and only
            // enforces MaxLength. MaxLength is compared with the byte count in the system default
            // encoding, so one character can count as more than one unit. The character check and
            // mask check for pastes are in TextBoxPastingEventHandler, which OnMaskTypeChanged
            // adds for non-NormalString masks.
            DataObject.AddPastingHandler(this, (sender, e) =>
            {
                string strClipboard = e.DataObject.GetData(typeof(string)) as string;
                string strText = MaskedTextBox.GetProposedText(this, strClipboard);
                if (MaxLength > 0 && Encoding.Default.GetBytes(strText).Length > MaxLength)
                {
                    e.CancelCommand();
                    e.Handled = true;
                }
            });
        }

        /// <summary>
        /// Last Text accepted as fitting within MaxLength; OnTextChanged writes it back when a
        /// change makes the text too long while the box has focus.
        /// </summary>
        private string latestText = "";
        /// <summary>
        /// 增加过滤属性
        /// </summary>
        public string FilterChars
        {
            get { return (string)this.GetValue(FilterCharsProperty); }
            set { this.SetValue(FilterCharsProperty, value); }
        }

        /// <summary>
        /// 增加IMEOn属性
        /// </summary>
        public bool ImeOn
        {
            get { return (bool)this.GetValue(ImeOnProperty); }
            set { this.SetValue(ImeOnProperty, value); }
        }

        /// <summary>
        /// 增加IsNullable属性
        /// </summary>
        public bool IsNullable
        {
            get { return (bool)this.GetValue(IsNullableProperty); }
            set { this.SetValue(IsNullableProperty, value); }
        }

        /// <summary>
        /// 增加MinValue属性
        /// </summary>
        public double MinValue
        {
            get { return (double)this.GetValue(MinValueProperty); }
            set { this.SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// 增加MaxValue属性
        /// </summary>
        public double MaxValue
        {
            get { return (double)this.GetValue(MaxValueProperty); }
            set { this.SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// IsFixPoint属性
        /// </summary>
        public bool IsFixPoint
        {
            get { return (bool)this.GetValue(IsFixPointProperty); }
            set { this.SetValue(IsFixPointProperty, value); }
        }

        /// <summary>
        /// 增加MaskType属性
        /// </summary>
        public MaskType MaskType
        {
            get { return (MaskType)this.GetValue(MaskTypeProperty); }
            set { this.SetValue(MaskTypeProperty, value); }
        }


        /// <summary>
        /// 增加NumberFormat属性
        /// </summary>
        private static void OnNumberFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-runs OnTextChanged with a synthetic event, so the current text is rounded or
            // trimmed under the new NumberFormat at once; NormalString boxes ignore the format.
            var mtb = d as MaskedTextBox;
            if (mtb == null)
                return;

            if (mtb.MaskType != MaskType.NormalString)
            {
                mtb.OnTextChanged(new TextChangedEventArgs(TextBoxBase.TextChangedEvent, UndoAction.None));
            }
        }

        /// <summary>
        /// The paste handler is removed first, so the add below never leaves the same handler
        /// registered twice when MaskType changes between two non-NormalString values.
        /// </summary>
        private static void OnMaskTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MaskedTextBox)
            {
                DataObject.RemovePastingHandler(d as MaskedTextBox,
                                                new DataObjectPastingEventHandler(TextBoxPastingEventHandler));
            }

            var mtb = d as MaskedTextBox;
            if (mtb == null)
                return;

            // Masked modes add the validating paste handler and re-run OnTextChanged so existing
            // text is normalized to the new mask; NormalString only restores the input method
            // according to ImeOn.
            if (mtb.MaskType != MaskType.NormalString)
            {
                if ((MaskType)e.NewValue == MaskType.NormalString)
                {
                    InputMethod.SetIsInputMethodEnabled(mtb, mtb.ImeOn);
                }
                else
                {
                    InputMethod.SetIsInputMethodEnabled(mtb, false);
                }

                DataObject.AddPastingHandler(mtb, new DataObjectPastingEventHandler(TextBoxPastingEventHandler));
                mtb.OnTextChanged(new TextChangedEventArgs(TextBoxBase.TextChangedEvent, UndoAction.None));
            }
            else
            {
                InputMethod.SetIsInputMethodEnabled(mtb, mtb.ImeOn);
            }
        }

        /// <summary>
        /// 更新父窗体显示值
        /// </summary>
        protected void UpdateParentText()
        {
            // Copies this box's text to the nearest GroupTextBox ancestor found by ViewHelper;
            // nothing happens when there is none.
            var parent = ViewHelper.TryFindParentWPF<GroupTextBox>(this);
            if (parent != null)
            {
                parent.Text = this.Text;
            }
        }
        /// <summary>
        /// 增加TextChanged响应方法
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // The base handler runs first so TextChanged listeners see the raw change before any
            // normalization below replaces Text, which raises this method again for the new value.
            base.OnTextChanged(e);

            if (MaskType != MaskType.NormalString)
            {
                // Clearing a focused, non-nullable numeric box yields "0", fully selected so the
                // next keystroke replaces it. Setting Text re-enters this method with "0", which
                // is non-empty, so the branch does not repeat.
                if (Text.Trim().Length == 0)
                {//点击清空输入框时，若不为允许为空，则赋值为"0"
                    if ((!string.IsNullOrEmpty(NumberFormat) ||
                          MaskType == MaskType.Decimal ||
                          MaskType == MaskType.Integer ||
                          MaskType == MaskType.SignDecimal ||
                          MaskType == MaskType.SignInteger)
                          && !IsNullable
                          && Keyboard.FocusedElement == this
                        )
                    {
                        Text = "0";   //防止"0"点击退格键不删除问题                                                
                        this.SelectAll();
                    }
                }
                else if (MaskType != MaskType.SignDecimal &&
                         MaskType != MaskType.SignInteger &&
                         Text.Trim() == "-" && !string.IsNullOrEmpty(NumberFormat))
                {//在没有"-"的情况下，点击输入框直接输入"-"，自动补上"1"
                    this.Dispatcher.BeginInvoke(
                        new ThreadStart(
                            () =>
                            {
                                Text = "-1";
                                Select(2, 0);
                            }
                            ));

                }
                else if (!string.IsNullOrEmpty(NumberFormat) && Text.Trim().Length > 0)
                {
                    double decVal = 0;
                    // NumberFormat is read as "digits.digits"; the second group is the number of
                    // decimal places.
                    Match match = Regex.Match(NumberFormat, "^(\\d+)\\.(\\d+)$");
                    // IndexOf('.') > 0 requires a dot after at least one character, so text with
                    // no dot, or starting with ".", is left alone.
                    if (match.Groups.Count == 3 && Text.IndexOf('.') > 0 &&
                        Double.TryParse(Text, out decVal)
                        )
                    {
                        int decimalPlaces = int.Parse(match.Groups[2].Value);
                        string dt = double.Parse(Text).ToString("F" + decimalPlaces.ToString());

                        // Trailing zeros are trimmed only when the box does not have focus and
                        // IsFixPoint is off; for example, "2.50" becomes "2.5". While the user is
                        // typing, the F-formatted digits are kept.
                        if (dt.IndexOf('.') > 0 && Keyboard.FocusedElement != this
                            && !IsFixPoint
                            )
                        {
                            dt = dt.TrimEnd('0').TrimEnd('.');
                            if (string.IsNullOrEmpty(dt))
                            {
                                dt = "0";
                            }
                        }

                        // Only shortening results are applied. Typing "1.5" under "10.2" gives
                        // "1.50", which is longer, so the text is not padded while the user types;
                        // padding happens in OnLostFocus when IsFixPoint is set.
                        if (dt.Length < Text.Length)
                        {
                            Text = dt;
                        }
                    }
                }
            }
            //若文本长度>设置长度>最大可输入长度，防止粘贴或缩小字体后的情况
            if (MaxLength > 0 && Encoding.Default.GetBytes(Text).Length > MaxLength
                 && Keyboard.FocusedElement == this
               )
            {
                // The rollback is queued twice on the Dispatcher, so it runs after the current
                // change and the work queued behind it. It then keeps the shorter of the current
                // text and latestText. For example, with MaxLength 5, latestText "12345" and a
                // change to "123456", the text returns to "12345" with the caret at the end.
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        Text = latestText.Length > Text.Length ? Text : latestText;
                        SelectionStart = Text.Length;
                    }));
                }));
            }
            else
            {
                // Text that fits, or that changed while another element had focus, becomes the new
                // rollback target.
                latestText = Text;
            }
        }

        /// <summary>
        /// 增加数字格式属性
        /// </summary>
        public string NumberFormat
        {
            get { return (string)this.GetValue(NumberFormatProperty); }
            set { this.SetValue(NumberFormatProperty, value); }
        }

        public string RegexString
        {
            get { return (string)this.GetValue(RegexStringProperty); }
            set { this.SetValue(RegexStringProperty, value); }
        }

        /// <summary>
        /// 增加DisplayFormatString属性
        /// </summary>
        public string DisplayFormatString
        {
            get { return (string)this.GetValue(DisplayFormatStringProperty); }
            set { this.SetValue(DisplayFormatStringProperty, value); }
        }

        /// <summary>
        /// 增加SystemType属性
        /// </summary>
        public SysType SystemType
        {
            get { return (SysType)this.GetValue(SystemTypeProperty); }
            set { this.SetValue(SystemTypeProperty, value); }
        }
        /// <summary>
        /// 判断是否通过键盘改变的属性
        /// </summary>
        public bool IsKeyBoardEdit
        {
            get { return (bool)this.GetValue(IsKeyBoardEditProperty); }
            set { this.SetValue(IsKeyBoardEditProperty, value); }
        }


        /// <summary>
        /// 申明FilterChars
        /// </summary>
        public static readonly DependencyProperty FilterCharsProperty =
            DependencyProperty.RegisterAttached(
              "FilterChars",
              typeof(string),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// 申明IMEOn
        /// </summary>
        public static readonly DependencyProperty ImeOnProperty =
            DependencyProperty.RegisterAttached(
              "ImeOn",
              typeof(bool),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(true));

        /// <summary>
        /// 申明IsNullable
        /// </summary>
        public static readonly DependencyProperty IsNullableProperty =
            DependencyProperty.RegisterAttached(
              "IsNullable",
              typeof(bool),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(false));

        /// <summary>
        /// 申明MinValue
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.RegisterAttached(
              "MinValue",
              typeof(double),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// 申明MaxValue
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.RegisterAttached(
              "MaxValue",
              typeof(double),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// 申明IsFixPoint
        /// </summary>
        public static readonly DependencyProperty IsFixPointProperty =
            DependencyProperty.RegisterAttached(
              "IsFixPoint",
              typeof(bool),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(false));

        /// <summary>
        /// 申明MaskType
        /// </summary>
        public static readonly DependencyProperty MaskTypeProperty =
            DependencyProperty.RegisterAttached(
              "MaskType",
              typeof(MaskType),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(new PropertyChangedCallback(MaskedTextBox.OnMaskTypeChanged)));


        /// <summary>
        /// 申明NumberFormat
        /// </summary>
        public static readonly DependencyProperty NumberFormatProperty =
            DependencyProperty.Register(
              "NumberFormat",
              typeof(string),
              typeof(MaskedTextBox),
              new PropertyMetadata(string.Empty, new PropertyChangedCallback(MaskedTextBox.OnNumberFormatChanged)));

        /// <summary>
        /// 申明正则表达式
        /// </summary>
        public static readonly DependencyProperty RegexStringProperty =
            DependencyProperty.Register(
              "RegexString",
              typeof(string),
              typeof(MaskedTextBox),
              new PropertyMetadata(string.Empty));

        /// <summary>
        /// 申明DisplayFormatString
        /// </summary>
        public static readonly DependencyProperty DisplayFormatStringProperty =
             DependencyProperty.RegisterAttached(
              "DisplayFormatString",
              typeof(string),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.Journal
                | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 申明SystemType
        /// </summary>
        public static readonly DependencyProperty SystemTypeProperty =
             DependencyProperty.Register(
              "SystemType",
              typeof(SysType),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(SysType.Null,
                FrameworkPropertyMetadataOptions.Journal
                | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsKeyBoardEditProperty =
             DependencyProperty.Register(
              "IsKeyBoardEdit",
              typeof(bool),
              typeof(MaskedTextBox),
              new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.Journal
                | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));





        /// <summary>
        /// 重写数据验证方法
        /// </summary>
        private static void TextBoxPastingEventHandler(object sender, DataObjectPastingEventArgs e)
        {
            var mtb = sender as MaskedTextBox;
            string strClipboard = e.DataObject.GetData(typeof(string)) as string;
            if (!MaskedTextBox.ValidateInputChars(mtb.FilterChars, strClipboard))
            {
                e.CancelCommand();
                e.Handled = true;
                return;
            }

            string strText = MaskedTextBox.GetProposedText(mtb, strClipboard);
            if (MaskedTextBox.ValidateValue(mtb, ref strText))
            {
                mtb.Text = strText;
            }

            e.CancelCommand();
            e.Handled = true;
        }

        /// <summary>
        /// 获取输入后的数值
        /// </summary>
        private static string GetProposedText(TextBox textBox, string newText)
        {
            // Replaces the current selection with newText at the caret, the same edit a keystroke
            // or paste would make, so the validators can judge the final text before it exists.
            // For example, "1234" with "23" selected and input "9" gives "194".
            string strText = textBox.Text;
            // The selection is removed only when it lies within the text; otherwise the insert is
            // applied to the full text.
            if (textBox.SelectionStart != -1 && strText.Length >= textBox.SelectionStart + textBox.SelectionLength)
            {
                strText = strText.Remove(textBox.SelectionStart, textBox.SelectionLength);
            }

            if (strText.Length >= textBox.CaretIndex)
            {
                strText = strText.Insert(textBox.CaretIndex, newText);
            }

            return strText;
        }


        /// <summary>
        /// LostFocus时修整数值显示
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // The clean-up applies only to masked boxes, and the number rules below only when a
            // NumberFormat is set or the mask is Integer.
            base.OnLostFocus(e);
            if (MaskType != MaskType.NormalString)
            {
                Text = Text.Trim();
                if (!string.IsNullOrEmpty(NumberFormat) || MaskType == MaskType.Integer)
                {
                    // In unsigned masks, any leading "-" is replaced by "-1" as a whole. In signed
                    // masks, "-0" becomes "0" and a lone "-" becomes empty, which the next step
                    // turns into "0" unless IsNullable.
                    if (Text.Trim().StartsWith("-"))
                    {
                        if (MaskType != MaskType.SignInteger && MaskType != MaskType.SignDecimal)
                        {
                            Text = "-1";
                        }
                        else if (Text.Trim() == "-0")
                        {
                            Text = "0";
                        }
                        else if (Text.Trim().Length == 1)
                        {
                            Text = "";
                        }
                    }

                    if (Text.Length == 0 && !IsNullable)
                    {
                        Text = "0";
                    }

                    // Unless IsFixPoint is set, trailing zeros and then a dangling dot are
                    // removed; for example, "2.500" becomes "2.5" and "7.0" becomes "7".
                    if (Text.IndexOf('.') > 0)
                    {
                        string dt = IsFixPoint ? Text : Text.TrimEnd('0').TrimEnd('.');
                        if (string.IsNullOrEmpty(dt) && !IsNullable)
                        {
                            Text = "0";
                        }
                        else
                        {
                            Text = dt;
                        }
                    }

                    double decVal = 0;
                    // With IsFixPoint, the value is padded to the decimals after the dot in
                    // NumberFormat; for example, format "10.2" turns "3" into "3.00".
                    if (IsFixPoint && !string.IsNullOrEmpty(NumberFormat) && Double.TryParse(Text, out decVal))
                    {
                        Text = decVal.ToString("F" + NumberFormat.Substring(NumberFormat.IndexOf('.') + 1));
                    }
                }
            }

            // Reset here and set again by OnPreviewTextInput, so the flag shows whether the user
            // typed since the box last lost focus.
            IsKeyBoardEdit = false;
        }

        /// <summary>
        /// 双击全选
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Selects the whole text instead of the word under the pointer.
            this.SelectAll();
        }

        /// <summary>
        /// 数据改变之前进行退格处理
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (MaskType == MaskType.NormalString)
            {
                return;
            }

            // Spaces are blocked in every masked mode.
            if (e.Key == Key.Space)
            {
                //textbox中间输入[空格]，无法显示
                if (MaskType != MaskType.NormalString)
                {
                    e.Handled = true;
                    return;
                }
            }

            //可以退格 处理特殊的情况 
            if (e.Key == Key.Back && this.Text == "-1" && this.SelectionStart == 2 && this.SelectionLength == 0 && SystemType == SysType.Null)
            {
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    Text = "";
                }));
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                // For these masks, deletion is judged by the text it would leave. For example,
                // under Decimal with format "5.2", the integer part may have at most 5-2-1 = 2
                // digits after the leading digit. Deleting the dot from "123.45" would leave
                // "12345", which fails, so the key is suppressed.
                if (MaskType == MaskType.Decimal || MaskType == MaskType.NumberInput || MaskType == MaskType.SignDecimal)
                {
                    string strProposedString = Text;

                    // With no selection, Backspace removes the character before the caret and
                    // Delete the one after it. Indexes past the end fall back to the last
                    // character.
                    if (SelectionLength <= 0)
                    {
                        if (e.Key == Key.Back && SelectionStart > 0)
                        {
                            if (SelectionStart - 1 < Text.Length)
                            {
                                strProposedString = Text.Remove(SelectionStart - 1, 1);
                            }
                            else if (Text.Length > 0)
                            {
                                strProposedString = Text.Remove(Text.Length - 1, 1);
                            }
                        }
                        else if (e.Key == Key.Delete && SelectionStart < Text.Length)
                        {
                            strProposedString = Text.Remove(SelectionStart, 1);
                        }
                    }
                    else
                    {
                        if (SelectionStart < Text.Length && Text.Length - SelectionStart >= SelectionLength)
                        {
                            strProposedString = Text.Remove(SelectionStart, SelectionLength);
                        }
                        else if (Text.Length > 0)
                        {
                            strProposedString = Text.Remove(Text.Length - 1, 1);
                        }
                    }

                    // Deletions that empty the box are never blocked; the empty-text rules in
                    // OnTextChanged and OnLostFocus handle that case.
                    if (strProposedString.Length > 0)
                    {
                        e.Handled = !MaskedTextBox.ValidateValue(this, ref strProposedString);
                    }
                }
            }
        }


        /// <summary>
        /// 数据改变之前进行验证
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Checks run in this order: FilterChars, then byte MaxLength for every mode, then the
            // mask for non-NormalString modes. Any failure marks the input handled so it never
            // reaches the text.
            base.OnPreviewTextInput(e);
            IsKeyBoardEdit = true;
            if (!MaskedTextBox.ValidateInputChars(FilterChars, e.Text))
            {
                e.Handled = true;
                return;
            }

            string strProposedString = MaskedTextBox.GetProposedText(this, e.Text);
            if (MaxLength > 0 && Encoding.Default.GetBytes(strProposedString).Length > MaxLength)
            {
                e.Handled = true;
                return;
            }

            if (MaskType != MaskType.NormalString
                && !MaskedTextBox.ValidateValue(this, ref strProposedString))
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// 验证输入是否在过滤字符串内
        /// </summary>
        private static bool ValidateInputChars(string filterChars, string input)
        {
            // FilterChars lists forbidden characters. An empty filter or empty input passes, and
            // one forbidden character anywhere rejects the whole input; for example, filter "<>"
            // rejects "a<b".
            if (string.IsNullOrEmpty(filterChars) || string.IsNullOrEmpty(input))
                return true;

            var chars = input.ToCharArray();
            foreach (var c in chars)
            {
                if (filterChars.IndexOf(c) >= 0)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// 验证输入
        /// </summary>
        private static bool ValidateLimits(double min, double max, double value)
        {
            // NaN, the default for both limits, means no bound. Values within 1e-10 of a bound
            // count as on it, so MinValue 0 accepts -1e-12.
            if (!double.IsNaN(min))
            {
                if (Math.Abs(value - min) > 1e-10 && value < min)
                {
                    return false;
                }
            }

            if (!double.IsNaN(max))
            {
                if (Math.Abs(value - max) > 1e-10 && value > max)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates candidate text in three stages: the mask's pattern, then the numeric limits,
        /// then byte MaxLength. It returns false at the first stage that fails.
        /// </summary>
        private static bool ValidateValue(MaskedTextBox textBox, ref string text)
        {
            bool bRslt = true;
            string strPattern = "";

            switch (textBox.MaskType)
            {
                case MaskType.Integer:
                    // Commas are removed before matching, so "1,000" passes. Leading zeros such as
                    // "007" fail, and so does empty text.
                    bRslt = Regex.IsMatch(text.Replace(",", ""), @"^(0|[1-9]\d*)$");
                    break;
                case MaskType.NumberInput:
                    // Any run of digits, including none.
                    bRslt = Regex.IsMatch(text, @"^(\d*)$");
                    break;
                case MaskType.StockCode:
                    // One to six digits only.
                    bRslt = Regex.IsMatch(text, @"^(\d{1,6})$");
                    break;
                case MaskType.SignInteger:
                    // An optional minus before a non-zero leading digit; "-0" and a lone "-" fail
                    // here.
                    bRslt = Regex.IsMatch(text, @"^(0|-?[1-9]\d*)$");
                    break;
                case MaskType.Decimal:
                    // Without a usable NumberFormat, any unsigned number with an optional fraction
                    // passes. The built pattern below also accepts "", "-" and "-1" so partial
                    // typing and the "-1" handling in OnTextChanged work.
                    strPattern = @"^(0|[1-9]\d*)(\.\d*)?$";
                    if (!string.IsNullOrEmpty(textBox.NumberFormat))
                    {
                        Match match = Regex.Match(textBox.NumberFormat, @"^(\d+)\.(\d+)$");
                        if (match.Groups.Count == 3)
                        {
                            // The $0 placeholder becomes total digits minus decimals minus one,
                            // the count of digits allowed after the leading digit. For "5.2" that
                            // is 2, so at most 3 integer digits.
                            strPattern = @"(-1?|(0|[1-9](\d{0,$0}))?";
                            strPattern = strPattern.Replace
                                (@"$0",
                                 (int.Parse(match.Groups[1].Value) - int.Parse(match.Groups[2].Value) - 1).ToString());
                            // A format with zero decimals closes the pattern without a fraction
                            // part, so any dot is rejected.
                            if (int.Parse(match.Groups[2].Value) == 0)
                            {
                                strPattern += ")";
                            }
                            else
                            {
                                strPattern += @"(\.(\d{0,$0})?)?)".Replace(@"$0", match.Groups[2].Value);
                            }
                            strPattern = @"^" + strPattern + @"$";
                        }
                    }
                    bRslt = Regex.IsMatch(text, strPattern);
                    break;
                case MaskType.SignDecimal:
                    strPattern = @"^(0|-?[1-9]\d*)(\.\d*)?$";
                    if (!string.IsNullOrEmpty(textBox.NumberFormat))
                    {
                        Match match = Regex.Match(textBox.NumberFormat, @"^(\d+)\.(\d+)$");
                        if (match.Groups.Count == 3)
                        {
                            // Same construction as Decimal, but with an optional minus before any
                            // integer part. For "5.2", the pattern accepts "-", "-12", "-12.3" and
                            // ".5".
                            strPattern = @"(-?(0|[1-9](\d{0,$0})?)?";
                            strPattern = strPattern.Replace
                                (@"$0",
                                 (int.Parse(match.Groups[1].Value) - int.Parse(match.Groups[2].Value) - 1).ToString());
                            if (int.Parse(match.Groups[2].Value) == 0)
                            {
                                strPattern += ")";
                            }
                            else
                            {
                                strPattern += @"(\.(\d{0,$0})?)?)".Replace(@"$0", match.Groups[2].Value);
                            }
                            strPattern = @"^" + strPattern + @"$";
                        }
                    }


                    bRslt = Regex.IsMatch(text, strPattern);
                    break;
                case MaskType.TimeH24MM:
                    // Accepts partial 24-hour times while typing, such as "2", "23", "23:", "23:5"
                    // and "23:59"; "24" fails.
                    bRslt = Regex.IsMatch(text, @"^((2[0-3]?)|([0-1][0-9]?))(:(([1-5][0-9]?)|0([0-9]?))?)?$");
                    break;
                case MaskType.Regex:
                    // Uses the RegexString property's pattern.
                    bRslt = Regex.IsMatch(text, textBox.GetValue(RegexStringProperty) as string);
                    break;
                default:
                    bRslt = true;
                    break;
            }

            if (!bRslt)
                return bRslt;

            // With MinValue 10 and MaxValue 100, "5" passes (checked against 0..100) but "150" and
            // "-3" fail. Text that does not parse, such as "-" or "", skips the limit check.
            double decVal = 0;
            // text may still be being typed, and more digits can raise it to a MinValue above 0,
            // so such a MinValue only keeps out values below 0 here.
            if (Double.TryParse(text, out decVal) && !ValidateLimits(Math.Min(textBox.MinValue, 0), textBox.MaxValue, decVal))
            {
                bRslt = false;
                return bRslt;
            }

            // Repeats the MaxLength byte check so callers that did not check length, such as the
            // paste and Backspace paths, are also bounded.
            if (textBox.MaxLength > 0 && Encoding.Default.GetBytes(text).Length > textBox.MaxLength)
            {

                bRslt = false;
                return bRslt;
            }

            return bRslt;
        }


    }
    #endregion MaskedTextBox

}
