/*
 * Reads the routed-event handlers attached to a WPF element by reflection and uses that list
 * either to remove every Click handler from a button or menu item or to place a new handler ahead
 * of the existing ones. All the other methods start from GetRoutedEventHandlers, which returns
 * null when the element's handler store is empty.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MeltaTor
{
    public static class ClickEventUtils
    {

        public static RoutedEventHandlerInfo[] GetRoutedEventHandlers(UIElement element, RoutedEvent routedEvent)
        {
            // UIElement keeps its handlers in the non-public EventHandlersStore property; when it
            // is null the method returns null, and otherwise the store's own
            // GetRoutedEventHandlers picks out the handlers for routedEvent.
            var eventHandlersStoreProxy = typeof(UIElement).GetProperty("EventHandlersStore",
                BindingFlags.NonPublic | BindingFlags.Instance).GetValue(element, null);

            if (eventHandlersStoreProxy == null)
                return null;

            return (RoutedEventHandlerInfo[])eventHandlersStoreProxy.GetType().GetMethod("GetRoutedEventHandlers",
               BindingFlags.NonPublic | BindingFlags.Instance
              | BindingFlags.Public).Invoke(eventHandlersStoreProxy, new object[] { routedEvent });

        }

        public static bool CheckButtonClickEvent(Button btn)
        {
            return GetRoutedEventHandlers(btn, ButtonBase.ClickEvent) != null;
        }

        public static void RemoveClickEvent(Button b)
        {
            var RouteEventHandler = GetRoutedEventHandlers(b, ButtonBase.ClickEvent);
            if (RouteEventHandler != null)
                foreach (var handlerInfo in RouteEventHandler)
                    b.Click -= (RoutedEventHandler)handlerInfo.Handler;
        }

        public static void RemoveMenuClickEvent(MenuItem menu)
        {
            var RouteEventHandler = GetRoutedEventHandlers(menu, MenuItem.ClickEvent);

            if (RouteEventHandler != null)
                foreach (var handlerInfo in RouteEventHandler)
                    menu.Click -= (RoutedEventHandler)handlerInfo.Handler;
        }



        public static void InsertClickEvent(Button btn, RoutedEventHandler routedEvent)
        {
            var RouteEventHandler = GetRoutedEventHandlers(btn, ButtonBase.ClickEvent);
            if (RouteEventHandler != null)
                foreach (var handlerInfo in RouteEventHandler)
                    btn.Click -= (RoutedEventHandler)handlerInfo.Handler;

            // Handlers for one routed event on an element run in the order they were added, so
            // removing the old ones, adding routedEvent and adding them back makes it run first:
            // A, B becomes routedEvent, A, B.
            btn.Click += routedEvent;

            if (RouteEventHandler != null)
                foreach (var handlerInfo in RouteEventHandler)
                    btn.Click += (RoutedEventHandler)handlerInfo.Handler;

        }

        public static void InsertMenuClickEvent(MenuItem menu, RoutedEventHandler routedEvent)
        {
            var RouteEventHandler = GetRoutedEventHandlers(menu, MenuItem.ClickEvent);

            if (RouteEventHandler != null)
                foreach (var handlerInfo in RouteEventHandler)
                    menu.Click -= (RoutedEventHandler)handlerInfo.Handler;

            menu.Click += routedEvent;

            if (RouteEventHandler != null)
                foreach (var handlerInfo in RouteEventHandler)
                    menu.Click += (RoutedEventHandler)handlerInfo.Handler;

        }
    }
}
