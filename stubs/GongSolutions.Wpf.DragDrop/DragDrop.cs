// Replacement for GongSolutions.Wpf.DragDrop.DragDrop (the gong-wpf-dragdrop package is not served
// here), written from what MovieMan's views and playlist view models need: the attached properties
// IsDragSource, IsDropTarget and DropHandler, wired to WPF's drag and drop events.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Attached properties that make an ItemsControl a drag source and any element a drop target.
    /// In XAML: xmlns:dd="clr-namespace:GongSolutions.Wpf.DragDrop;assembly=GongSolutions.Wpf.DragDrop",
    /// then dd:DragDrop.IsDragSource="True", dd:DragDrop.IsDropTarget="True",
    /// dd:DragDrop.DropHandler="{Binding}".
    /// </summary>
    public static class DragDrop
    {
        /// <summary>
        /// Format under which the dragged item list is put into the WPF data object.
        /// </summary>
        public const string DataFormat = "GongSolutions.Wpf.DragDrop";

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop),
                new UIPropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop),
                new UIPropertyMetadata(false, IsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        // The adorner currently shown on a drop target, per target.
        private static readonly DependencyProperty ShownAdornerProperty =
            DependencyProperty.RegisterAttached("ShownAdorner", typeof(Adorner), typeof(DragDrop));

        // One mouse, so one pending drag at a time.
        private static ItemsControl dragSource;
        private static Point dragStart;
        private static object deferredSelection;

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        /// <summary>
        /// Gets the handler of drops on the target; when none is set, the target's DataContext is
        /// used if it is an <see cref="IDropTarget"/>.
        /// </summary>
        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget)target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }

        #region drag source

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as ItemsControl;
            if (element == null)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSourceMouseDown;
                element.PreviewMouseLeftButtonUp += DragSourceMouseUp;
                element.PreviewMouseMove += DragSourceMouseMove;
            }
            else
            {
                element.PreviewMouseLeftButtonDown -= DragSourceMouseDown;
                element.PreviewMouseLeftButtonUp -= DragSourceMouseUp;
                element.PreviewMouseMove -= DragSourceMouseMove;
            }
        }

        private static void DragSourceMouseDown(object sender, MouseButtonEventArgs e)
        {
            var itemsControl = (ItemsControl)sender;
            dragSource = null;
            deferredSelection = null;

            // Only a press on an item starts a drag (not on a scroll bar or the empty area).
            DependencyObject container = ItemsControl.ContainerFromElement(itemsControl, e.OriginalSource as DependencyObject);
            if (container == null)
            {
                return;
            }
            dragSource = itemsControl;
            dragStart = e.GetPosition(itemsControl);

            // A plain click on an item of a multiple selection would select only that item
            // before the drag starts; the click's selection is applied on release instead.
            if (e.ClickCount == 1 && Keyboard.Modifiers == ModifierKeys.None
                && Selector.GetIsSelected(container) && SelectedItems(itemsControl).Count > 1)
            {
                deferredSelection = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
                e.Handled = true;
            }
        }

        private static void DragSourceMouseUp(object sender, MouseButtonEventArgs e)
        {
            var selector = sender as Selector;
            if (deferredSelection != null && selector != null)
            {
                selector.SelectedItem = deferredSelection;
            }
            dragSource = null;
            deferredSelection = null;
        }

        private static void DragSourceMouseMove(object sender, MouseEventArgs e)
        {
            if (dragSource != sender || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(dragSource) - dragStart;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            ItemsControl source = dragSource;
            IList items = SelectedItems(source);
            dragSource = null;
            deferredSelection = null;
            if (items.Count > 0)
            {
                var data = new DataObject(DataFormat, TypedList.Create(items));
                System.Windows.DragDrop.DoDragDrop(source, data, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        /// <summary>
        /// The items a drag takes: the selected items of a ListBox or MultiSelector (DataGrid),
        /// the selected item of another Selector.
        /// </summary>
        private static IList SelectedItems(ItemsControl itemsControl)
        {
            var listBox = itemsControl as ListBox;
            if (listBox != null)
            {
                return listBox.SelectedItems;
            }
            var multiSelector = itemsControl as MultiSelector;
            if (multiSelector != null)
            {
                return multiSelector.SelectedItems;
            }
            var selector = itemsControl as Selector;
            var single = new ArrayList();
            if (selector != null && selector.SelectedItem != null)
            {
                single.Add(selector.SelectedItem);
            }
            return single;
        }

        #endregion

        #region drop target

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element == null)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                element.AllowDrop = true;
                element.DragEnter += DropTargetDragOver;
                element.DragOver += DropTargetDragOver;
                element.DragLeave += DropTargetDragLeave;
                element.Drop += DropTargetDrop;
            }
            else
            {
                element.AllowDrop = false;
                element.DragEnter -= DropTargetDragOver;
                element.DragOver -= DropTargetDragOver;
                element.DragLeave -= DropTargetDragLeave;
                element.Drop -= DropTargetDrop;
                RemoveAdorner(element);
            }
        }

        private static void DropTargetDragOver(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            DropInfo dropInfo = AskHandler(element, e);
            e.Effects = dropInfo.Effects;
            ShowAdorner(element, dropInfo.Effects == DragDropEffects.None ? null : dropInfo.DropTargetAdorner);
            e.Handled = true;
        }

        private static void DropTargetDragLeave(object sender, DragEventArgs e)
        {
            // Also raised when the mouse moves between children of the target; the next
            // DragOver shows the adorner again.
            RemoveAdorner((UIElement)sender);
            e.Handled = true;
        }

        private static void DropTargetDrop(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            RemoveAdorner(element);
            DropInfo dropInfo = AskHandler(element, e);
            e.Effects = dropInfo.Effects;
            // A handler whose DragOver refuses the data never gets Drop.
            if (dropInfo.Effects != DragDropEffects.None)
            {
                Handler(element).Drop(dropInfo);
            }
            e.Handled = true;
        }

        private static IDropTarget Handler(UIElement element)
        {
            IDropTarget handler = GetDropHandler(element);
            if (handler == null)
            {
                var frameworkElement = element as FrameworkElement;
                handler = frameworkElement != null ? frameworkElement.DataContext as IDropTarget : null;
            }
            return handler;
        }

        /// <summary>
        /// Builds the DropInfo for the dragged data and lets the handler's DragOver fill in its
        /// answer (Effects None when there is no handler).
        /// </summary>
        private static DropInfo AskHandler(UIElement element, DragEventArgs e)
        {
            object data = e.Data.GetDataPresent(DataFormat) ? e.Data.GetData(DataFormat) : e.Data;
            var dropInfo = new DropInfo(data);
            IDropTarget handler = Handler(element);
            if (handler != null)
            {
                handler.DragOver(dropInfo);
            }
            // The target cannot do more than the source allows.
            dropInfo.Effects &= e.AllowedEffects;
            return dropInfo;
        }

        private static void ShowAdorner(UIElement element, System.Type adornerType)
        {
            var shown = (Adorner)element.GetValue(ShownAdornerProperty);
            if (shown != null && shown.GetType() == adornerType)
            {
                return;
            }
            RemoveAdorner(element);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (adornerType == null || layer == null)
            {
                return;
            }
            var adorner = (Adorner)System.Activator.CreateInstance(adornerType, element);
            layer.Add(adorner);
            element.SetValue(ShownAdornerProperty, adorner);
        }

        private static void RemoveAdorner(UIElement element)
        {
            var shown = (Adorner)element.GetValue(ShownAdornerProperty);
            if (shown == null)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                layer.Remove(shown);
            }
            element.ClearValue(ShownAdornerProperty);
        }

        #endregion
    }
}
