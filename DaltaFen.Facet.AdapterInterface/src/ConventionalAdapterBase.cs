/*
 * Base for adapters that load their screens from an XML interface file and publish a handler
 * object on a service bus. The expected order is SetParameters, then Initialize, which reads
 * Widgets and StyleSource from the file, then Start, which creates BusPublisher; GetService needs
 * Start first. CurrentScreenIndex, starting at -1 for no screen, indexes Widgets, and ShowScreen
 * changes it and swaps the visible widget inside an action posted through FacetApplication.Post.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;
    using System.IO;
    using System.Xml;
    using DaltaFen.Facet.AdapterInterface.ActionLogging;
    using DaltaFen.Facet.WidgetInterface;
    using DaltaFen.ServiceBroker;

    public abstract class ConventionalAdapterBase
    {
        /// <summary>
        /// Set only by SetParameters; ResourcePath, HandlerObject, Initialize and Start all
        /// dereference it, so it must be set before any of them.
        /// </summary>
        private IAdapterParameters parameters;
        /// <summary>
        /// Null until Start runs PublishAdapter, which assigns a new Publisher on every call.
        /// </summary>
        protected Publisher BusPublisher;
        /// <summary>
        /// Filled by Initialize from the deserialization result.
        /// </summary>
        protected StyleSource StyleSource;

        protected IActionLogger ActionLogger
        {
            get; 
            private set;
        }

        protected void SetParameters(IAdapterParameters parameters)
        {
            this.parameters = parameters;
        }

        protected string ResourcePath
        {
            get
            {
                return this.parameters.ResourcePath;
            }
        }

        protected IRootFrame RootFrame
        {
            get;
            set;
        }

        /// <summary>
        /// Null while no screen is chosen (index -1); otherwise the widget at CurrentScreenIndex,
        /// so the index must stay inside Widgets.
        /// </summary>
        protected IWidget CurrentWidget
        {
            get
            {
                if (this.CurrentScreenIndex == -1)
                {
                    return null;
                }

                return this.Widgets[this.CurrentScreenIndex];
            }
        }

        protected int CurrentScreenIndex
        {
            get; 
            set;
        }

        /// <summary>
        /// Path example: with ResourcePath Resources\MyAdapter the file read is
        /// BaseDirectory\Resources\MyAdapter\interface.xml. XmlDocument.Load throws if the file is
        /// missing or malformed, and then Widgets and StyleSource stay unset.
        /// </summary>
        public virtual void Initialize(IRootFrame rootFrame, IInterfaceBuilder interfaceBuilder, IActionLogger actionLogger)
        {
            this.ActionLogger = actionLogger;
            // Resets to no screen, so a first ShowScreen(0) is not skipped as already shown, which
            // the int default of 0 would cause.
            this.CurrentScreenIndex = -1;
            this.RootFrame = rootFrame;

            // Nested Combine joins base directory, resource folder and file name; as Path.Combine
            // does, a rooted ResourcePath would replace the base directory.
            var fileName = Path.Combine(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this.ResourcePath),
                this.parameters.InterfaceFileName);

            var doc = new XmlDocument();
            doc.Load(fileName);

            var result = interfaceBuilder.Deserialize(doc.DocumentElement);
            this.Widgets = result.Widgets;
            this.StyleSource = result.StyleSource;
        }

        public void Start()
        {
            this.PublishAdapter();
        }

        public object HandlerObject
        {
            get
            {
                return this.parameters.PublishingObject;
            }
        }

        public IWidget[] Widgets
        {
            get;
            private set;
        }

        protected T GetService<T>(int entryId) where T : class
        {
            return this.BusPublisher.GetService<T>(entryId);
        }

        /// <summary>
        /// Uses z-order 1.
        /// </summary>
        protected void ShowScreen(int widgetIndex)
        {
            this.ShowScreen(widgetIndex, 1);
        }

        /// <summary>
        /// Posts the whole switch through Sync, so every read and write of CurrentScreenIndex here
        /// happens inside the posted action.
        /// </summary>
        protected void ShowScreen(int widgetIndex, int zOrder)
        {
            this.Sync(() =>
                          {
                              try
                              {
                                  // Requesting the current index again changes nothing, so the
                                  // widget is not hidden and shown again.
                                  if (this.CurrentScreenIndex == widgetIndex)
                                  {
                                      return;
                                  }

                                  var prevWidget = this.CurrentWidget;

                                  // Only non-negative indices are range-checked; -1 passes, sets
                                  // no current widget and just hides the previous one. Example:
                                  // with 3 widgets, index 3 throws and index 2 shows the third.
                                  if (widgetIndex >= 0 && this.Widgets.Length <= widgetIndex)
                                  {
                                      throw new ApplicationException(
                                          "Could not find screen with index {0}".F(widgetIndex));
                                  }

                                  // The index is committed before showing, so CurrentWidget now
                                  // returns the new widget.
                                  this.CurrentScreenIndex = widgetIndex;

                                  if (this.CurrentWidget != null)
                                  {
                                      // The new widget is shown before the previous one is hidden;
                                      // the Unsync calls are used because this code already runs
                                      // inside the posted action.
                                      this.RootFrame.ShowWidgetUnsync(this.CurrentWidget, zOrder);
                                  }

                                  if (prevWidget != null)
                                  {
                                      this.RootFrame.HideWidgetUnsync(prevWidget);
                                  }
                              }
                              catch (Exception exc)
                              {
                                  // Any failure, including the range error above, is rethrown
                                  // wrapped, with the requested index in the message.
                                  throw new ApplicationException(
                                      "Failure in the process of showing [{0}] screen".F(widgetIndex),
                                      exc);
                              }
                          });
        }

        /// <summary>
        /// Creates a fresh Publisher, calls RunIterations on it, then publishes the handler object
        /// under the parameters' service entry.
        /// </summary>
        private void PublishAdapter()
        {
            this.BusPublisher = new Publisher();
            this.BusPublisher.RunIterations();
            this.BusPublisher.Publish(this.parameters.PublishingObject, this.parameters.ServiceEntry);
        }

        /// <summary>
        /// Posts through FacetApplication, tagged with the concrete adapter's type name.
        /// </summary>
        protected void Sync(Action action)
        {
            FacetApplication.Post(action, this.GetType().Name);
        }
    }
}
