/*
 * A keyboard widget that loads a KeysMap XML resource when KeyMap is set, builds all of its
 * layouts at once, and shows the default layout. Pressing a ChangeLayout key swaps in another
 * prebuilt layout. Symbol, backspace and clear presses are raised again as events, and
 * InputEnabled switches an observable that controls whether symbol keys can be used.
 */
using System;
using System.Windows.Controls;
using DaltaFen.Facet.Shared.Infrastructure;
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Facet.WidgetInterface.Resources;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public class KeyboardButtonViewModel
    {
        public PressableButton Button { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Keyboard : WidgetBase<KeyboardView>, IInputSource
    {
        private readonly IResourceManager resourceManager;

        /// <summary>
        /// The events start with empty handlers, so they can be raised without checking for null.
        /// </summary>
        public event Action BackspaceClicked = () => { };
        public event Action ClearClicked = () => { };
        public event Action<string> SymbolClicked = symbol => { };

        public Keyboard(string name, IResourceManager resourceManager)
            : base(name, new KeyboardView())
        {
            this.resourceManager = resourceManager;
        }

        private readonly Observable<bool> canEnterSymbol = new Observable<bool>(true);

        public bool InputEnabled
        {
            // The observable is returned as a bool through a conversion on Observable.
            get { return canEnterSymbol; }
            set { canEnterSymbol.Value = value; }
        }

        private string keyMap;
        private System.Collections.Generic.IDictionary<string, KeyboardButtonViewModel[]> layouts;

        public string KeyMap
        {
            get { return keyMap; }
            set
            {
                // Setting the same path again does nothing. The path is stored only after
                // UpdateKeyMap returns, so if loading throws, the old path is kept and setting the
                // new value again retries the load.
                if (keyMap == value)
                {
                    return;
                }
                UpdateKeyMap(value);
                keyMap = value;
            }
        }

        private void UpdateKeyMap(string keyMapPath)
        {
            // This local KeysMap hides the keyMap string field.
            KeysMap keyMap = resourceManager.GetResource<XmlFile>(keyMapPath).DeserializeAs<KeysMap>();
            layouts = keyMap.BuildLayouts(
                OnSymbolPressed, canEnterSymbol, OnBackspace, OnClear, OnChangeLayout, resourceManager);
            // A DefaultLayout that names no layout makes OnChangeLayout throw
            // InvalidOperationException, and a null name makes the dictionary throw
            // ArgumentNullException.
            OnChangeLayout(keyMap.DefaultLayout);
        }

        private void OnChangeLayout(string layoutName)
        {
            KeyboardButtonViewModel[] layout;
            if (!layouts.TryGetValue(layoutName, out layout))
            {
                throw new InvalidOperationException("Layout '{0}' was not found, awaibale layouts '{1}'"
                                                        .F(layoutName, string.Join("; ", layouts.Keys)));
            }

            // The view receives the prebuilt array, so switching back to a layout reuses the same
            // button instances.
            WidgetControl.UpdateButtons(layout);
        }

        private void OnSymbolPressed(string symbol)
        {
            SymbolClicked(symbol);
        }

        private void OnBackspace()
        {
            BackspaceClicked();
        }

        private void OnClear()
        {
            ClearClicked();
        }
    }
}
