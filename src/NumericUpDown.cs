/*
 * A lookless WPF Control that turns Up/Down arrow keys, or any execution of
 * IncreaseCommand/DecreaseCommand, into a bubbling UpDown routed event carrying the direction. It
 * holds no value of its own, so handlers of UpDown must apply the change. The static constructor
 * creates the commands and their class-wide bindings, adds a mouse-down class handler that gives
 * the control focus, and points the default style key at this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuadeRia.Controls
{
    public class NumericUpDown : Control
    {
        /// <summary>
        /// Handlers receive RoutedUpDownEventArgs, whose OpMode tells Up from Down.
        /// </summary>
        public delegate void RoutedUpDownEventHandler(object sender, RoutedUpDownEventArgs e);
        public event RoutedUpDownEventHandler UpDown
        {
            add { AddHandler(UpDownEvent, value); }
            remove { RemoveHandler(UpDownEvent, value); }
        }

        public enum OpMode : int { Up, Down }

        public class RoutedUpDownEventArgs : RoutedEventArgs
        {
            public RoutedUpDownEventArgs(OpMode mode)
                : base(UpDownEvent)
            {
                OpMode = mode;
            }
            public OpMode OpMode { get; private set; }
        }

        /// <summary>
        /// Bubbles, so a containing element can handle UpDown for all its NumericUpDown children.
        /// </summary>
        public static readonly RoutedEvent UpDownEvent =
            EventManager.RegisterRoutedEvent("UpDown", RoutingStrategy.Bubble, typeof(RoutedUpDownEventHandler), typeof(NumericUpDown));

        private static RoutedCommand _increaseCommand;
        private static RoutedCommand _decreaseCommand;
        public static RoutedCommand IncreaseCommand
        {
            get
            {
                return _increaseCommand;
            }
        }
        public static RoutedCommand DecreaseCommand
        {
            get
            {
                return _decreaseCommand;
            }
        }

        /// <summary>
        /// Class bindings apply to every NumericUpDown. The arrow key gestures only fire while
        /// focus is within the control, which is why the mouse-down handler takes focus.
        /// </summary>
        private static void InitializeCommands()
        {
            _increaseCommand = new RoutedCommand("IncreaseCommand", typeof(NumericUpDown));
            CommandManager.RegisterClassCommandBinding
                (typeof(NumericUpDown),new CommandBinding(_increaseCommand, new ExecutedRoutedEventHandler(OnIncreaseCommand)));
            CommandManager.RegisterClassInputBinding
                (typeof(NumericUpDown), new InputBinding(_increaseCommand, new KeyGesture(Key.Up)));    

            _decreaseCommand = new RoutedCommand("DecreaseCommand", typeof(NumericUpDown));
            CommandManager.RegisterClassCommandBinding
                (typeof(NumericUpDown), new CommandBinding(_decreaseCommand, new ExecutedRoutedEventHandler(OnDecreaseCommand)));
            CommandManager.RegisterClassInputBinding
                (typeof(NumericUpDown), new InputBinding(_decreaseCommand, new KeyGesture(Key.Down)));
        }

        public static void OnIncreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            NumericUpDown c = sender as NumericUpDown;
            if (c != null)
            {
                c.OnIncrease();
            }
        }

        public static void OnDecreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            NumericUpDown c = sender as NumericUpDown;
            if (c != null)
            {
                c.OnDecrease();
            }
        }

        static NumericUpDown()
        {
            InitializeCommands();

            // The final true makes the handler run even for mouse-downs already marked handled by
            // parts of the template.
            EventManager.RegisterClassHandler(typeof(NumericUpDown), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NumericUpDown c = (NumericUpDown)sender;
            if (c == null)
                return;

            if (!c.IsKeyboardFocusWithin)
            {
                // Focus() returning true marks the click handled; an existing Handled flag is
                // never cleared.
                e.Handled = c.Focus() || e.Handled;
            }
        }

        public NumericUpDown()
        {
        }

        /// <summary>
        /// Overridable so derived controls can change the value before or instead of raising
        /// UpDown.
        /// </summary>
        protected virtual void OnIncrease()
        {
            RaiseEvent(new RoutedUpDownEventArgs(OpMode.Up));
        }
        protected virtual void OnDecrease()
        {
            RaiseEvent(new RoutedUpDownEventArgs(OpMode.Down));
        }
    }
}
