/*
 * Static WPF helpers: a design-mode check, lazy downward and upward walks over the visual and
 * logical trees, a dotted-path property reader, a font size fitted to a box by binary search, and
 * an element's screen rectangle. EnumWPFChildObject relies on PushChildren, TryFindParentWPF
 * relies on GetParentObject, and CalculateFontSize measures each candidate size through Fits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace QuadeRia.Common.Helpers
{
    /// <summary>
    /// WPF 界面辅助方法
    /// </summary>
    public static class ViewHelper
    {
        /// <summary>
        /// 是否在设计器中运行
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                // Reads the default value registered for DependencyObject rather than a value on
                // some element, so no element instance is needed; outside a designer that default
                // is false.
                return (bool)DesignerProperties.IsInDesignModeProperty
                    .GetMetadata(typeof(DependencyObject)).DefaultValue;
            }
        }

        /// <summary>
        /// 逐个返回 parent 的所有后代中类型为 T 的对象（深度优先，按子元素顺序，不含 parent 本身）。
        /// 数据模板生成的元素只在可视树里；还没有应用模板的控件的子元素只在逻辑树里。
        /// 两棵树都查时同一个对象只返回一次。parent 为 null 时什么也不返回。
        /// </summary>
        /// <param name="parent">从这个对象开始往下找</param>
        /// <param name="searchLogicalTree">是否沿逻辑树往下找</param>
        /// <param name="searchVisualTree">是否沿可视树往下找</param>
        public static IEnumerable<T> EnumWPFChildObject<T>(this DependencyObject parent, bool searchLogicalTree, bool searchVisualTree)
        {
            if (parent == null)
            {
                yield break;
            }
            // Nodes are marked visited when first pushed, not when popped, so an object reachable
            // through both trees sits on the stack once, at the place it was first found; adding
            // parent keeps it out of the results.
            var visited = new HashSet<DependencyObject>();
            visited.Add(parent);
            var stack = new Stack<DependencyObject>();
            PushChildren(stack, visited, parent, searchLogicalTree, searchVisualTree);
            while (stack.Count > 0)
            {
                // Pop order gives a pre-order walk: if parent has children A and B and A has child
                // C, the results come as A, C, B.
                DependencyObject current = stack.Pop();
                if (current is T)
                {
                    // The hop through object is needed because T has no constraint, so a
                    // DependencyObject cannot be cast to it directly; it also lets T be an
                    // interface.
                    yield return (T)(object)current;
                }
                PushChildren(stack, visited, current, searchLogicalTree, searchVisualTree);
            }
        }

        private static void PushChildren(Stack<DependencyObject> stack, HashSet<DependencyObject> visited,
            DependencyObject parent, bool searchLogicalTree, bool searchVisualTree)
        {
            var children = new List<DependencyObject>();
            // VisualTreeHelper only accepts a Visual or Visual3D, so other objects, such as
            // content elements, are searched through the logical tree alone.
            if (searchVisualTree && (parent is Visual || parent is Visual3D))
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    if (child != null && visited.Add(child))
                    {
                        children.Add(child);
                    }
                }
            }
            if (searchLogicalTree)
            {
                foreach (object o in LogicalTreeHelper.GetChildren(parent))
                {
                    DependencyObject child = o as DependencyObject;
                    if (child != null && visited.Add(child))
                    {
                        children.Add(child);
                    }
                }
            }
            // 倒序入栈，出栈时就是原来的顺序
            for (int i = children.Count - 1; i >= 0; i--)
            {
                stack.Push(children[i]);
            }
        }

        /// <summary>
        /// 向上查找最近的类型为 T 的祖先（先沿可视树，没有可视父元素时沿逻辑树），找不到返回 null
        /// </summary>
        public static T TryFindParentWPF<T>(this DependencyObject child) where T : class
        {
            // The search starts at the parent, so child itself is never returned even when it is a
            // T; a null child gives null.
            DependencyObject parent = GetParentObject(child);
            while (parent != null)
            {
                T found = parent as T;
                if (found != null)
                {
                    return found;
                }
                parent = GetParentObject(parent);
            }
            return null;
        }

        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }
            // A ContentElement is not a Visual, so its parent comes from ContentOperations first
            // and from the logical tree only when that is null.
            ContentElement contentElement = child as ContentElement;
            if (contentElement != null)
            {
                DependencyObject contentParent = ContentOperations.GetParent(contentElement);
                if (contentParent != null)
                {
                    return contentParent;
                }
                return LogicalTreeHelper.GetParent(contentElement);
            }
            // The visual parent wins, which lets the search climb from a template part up to the
            // control that owns the template.
            if (child is Visual || child is Visual3D)
            {
                DependencyObject visualParent = VisualTreeHelper.GetParent(child);
                if (visualParent != null)
                {
                    return visualParent;
                }
            }
            return LogicalTreeHelper.GetParent(child);
        }

        /// <summary>
        /// 取 item 上按属性路径（可用 . 分隔多级，如 "Dept.Name"）得到的值；
        /// 路径上某一级不存在或为 null 时返回 null
        /// </summary>
        public static object GetPropertyValueByPath(object item, string path)
        {
            if (item == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(path))
            {
                return item;
            }
            object value = item;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                // Each segment is trimmed, so "Dept. Name" works like "Dept.Name"; the lookup uses
                // the runtime type and public instance properties only. An empty segment, as in
                // "Dept.", finds nothing and gives null, and indexers are skipped below.
                PropertyInfo property = value.GetType().GetProperty(name.Trim(), BindingFlags.Public | BindingFlags.Instance);
                if (property == null || property.GetIndexParameters().Length > 0)
                {
                    return null;
                }
                value = property.GetValue(value, null);
            }
            return value;
        }

        /// <summary>
        /// 在 [minFontSize, maxFontSize] 中找出让文字放得进 bounds（扣除 padding）的 0.5 格上的最大字号；任何字号都放不下时返回 minFontSize
        /// </summary>
        public static double CalculateFontSize(double maxFontSize, double minFontSize, string text,
            FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch,
            Size bounds, Thickness padding)
        {
            // An inverted range, or a box with no room left after padding, returns minFontSize;
            // empty text fits at any size, so it gets maxFontSize.
            if (maxFontSize < minFontSize)
            {
                return minFontSize;
            }
            double width = bounds.Width - padding.Left - padding.Right;
            double height = bounds.Height - padding.Top - padding.Bottom;
            if (width <= 0 || height <= 0)
            {
                return minFontSize;
            }
            if (string.IsNullOrEmpty(text))
            {
                return maxFontSize;
            }
            var typeface = new Typeface(fontFamily, fontStyle, fontWeight, fontStretch);
            if (Fits(text, typeface, maxFontSize, width, height))
            {
                return maxFontSize;
            }
            if (!Fits(text, typeface, minFontSize, width, height))
            {
                return minFontSize;
            }
            // 字越大占的地方越大，在 0.5 的格上二分查找（以半号计）：low / 2 总是放得下，high / 2 总是放不下
            int low = (int)Math.Floor(minFontSize * 2);
            int high = (int)Math.Ceiling(maxFontSize * 2);
            while (high - low > 1)
            {
                int middle = (low + high) / 2;
                if (Fits(text, typeface, middle / 2.0, width, height))
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            // Flooring the minimum can put low / 2 below it, as 10.3 gives low 20, that is 10; the
            // Max lifts such a result back to minFontSize.
            return Math.Max(minFontSize, low / 2.0);
        }

        private static bool Fits(string text, Typeface typeface, double fontSize, double width, double height)
        {
            // The text is measured as one block with no width limit, so it breaks only at its own
            // line breaks; both its width and height must fit.
            var formattedText = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                typeface, fontSize, Brushes.Black, 1.0);
            return formattedText.Width <= width && formattedText.Height <= height;
        }

        /// <summary>
        /// 元素在屏幕上的位置和大小（与 Window.Left/Top 一样以设备无关单位计）；
        /// 元素不在任何窗口里时返回 Rect.Empty
        /// </summary>
        public static Rect GetScreenViewRect(UIElement element)
        {
            if (element == null)
            {
                return Rect.Empty;
            }
            // PointToScreen needs the element to be connected to a presentation source, so an
            // element not shown in a window returns Rect.Empty first.
            PresentationSource source = PresentationSource.FromVisual(element);
            if (source == null || source.CompositionTarget == null)
            {
                return Rect.Empty;
            }
            // PointToScreen gives device pixels and TransformFromDevice turns them back into
            // device-independent units: at 150 % scaling an element 200 units wide spans 300
            // pixels and is reported as 200.
            Point topLeft = element.PointToScreen(new Point(0, 0));
            Point bottomRight = element.PointToScreen(new Point(element.RenderSize.Width, element.RenderSize.Height));
            Matrix fromDevice = source.CompositionTarget.TransformFromDevice;
            return new Rect(fromDevice.Transform(topLeft), fromDevice.Transform(bottomRight));
        }
    }
}
