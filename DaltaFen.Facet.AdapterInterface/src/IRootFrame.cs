/*
 * Root display surface for adapters: it shows and hides widgets at a level, reports key presses
 * and user activity, applies a global style, and routes named commands to registered processors.
 * ConventionalAdapterBase calls the Unsync variants from inside an action it has already posted
 * through FacetApplication.Post.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;
    using System.Windows;
    using DaltaFen.Facet.WidgetInterface;

    /// <summary>
    /// Receives the key code and whether shift, control and alt were held.
    /// </summary>
    public delegate void KeyPressedHandled(int vkey, bool shift, bool control, bool alt);
    
    public interface IRootFrame
    {
        event KeyPressedHandled KeyPressed;
        event Action UserActivity;

        void ShowWidget(IWidget widget, int level);
        
        /// <summary>
        /// RootFrameExtensions calls this overload with null when the caller gives no level.
        /// </summary>
        void ShowWidget(IWidget widget, int? level);
        
        void ShowWidgetUnsync(IWidget widget, int level);

        void ShowWidgetUnsync(IWidget widget, int? level);

        void ShowWidget(FrameworkElement widget, int level);

        void HideWidget(IWidget widget);
        
        void HideWidget(FrameworkElement widget);

        void HideWidgetUnsync(IWidget widget);

        bool IsShown(IWidget widget);

        bool IsShown(FrameworkElement widget);

        void SetGlobalStyle(StyleSource styleSource);

        void ResetGlobalStyle();

        void AddCommandProcessor(ICommandProcessor proc);

        void RemoveCommandProcessor(ICommandProcessor proc);

        bool ProcessCommand(string commandName);
    }
}
