/*
 * Builds menu entries whose clicks run plain actions: each AddItem wraps the action in an
 * always-runnable DelegatingCommand, appends the item to the given menu or submenu, and returns it
 * so callers can nest more items under it.
 */
using DaltaFen.Facet.Shared.Infrastructure;
using System;
using System.Windows.Controls;

namespace DaltaFen.Facet.Shared.Utils
{
    public static class ContextMenuExtensions
    {
        public static MenuItem AddItem(this ContextMenu menu, string text, Action action)
        {
            var item = new MenuItem
                           {
                               Header = text,
                               Command = new DelegatingCommand(action)
                           };

            menu.Items.Add(item);

            return item;
        }

        public static MenuItem AddItem(this MenuItem menu, string text, Action action)
        {
            var item = new MenuItem
                           {
                               Header = text,
                               Command = new DelegatingCommand(action)
                           };

            menu.Items.Add(item);

            return item;
        }

        public static void AddSeparator(this ContextMenu menu)
        {
            // Separators are appended in call order, so they fall between the items added before
            // and after the call.
            menu.Items.Add(new Separator ());
        }
    }
}
