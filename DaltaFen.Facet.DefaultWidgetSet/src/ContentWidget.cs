/*
 * A widget that hosts child widgets, keeping them in a list ordered by ZOrder and mirroring each
 * add or remove onto the hosting control through WidgetControl. All three AddChild overloads end
 * in the nullable-level one, which places the child, sets its ZOrder and Parent, and then passes
 * its control and level to the host. Binding, unbinding and a "Children" property value are passed
 * on to every child. Key presses are offered to visible children from the highest ZOrder down
 * until one of them handles the key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DaltaFen.Facet.WidgetInterface;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public class ContentWidget<T>
        : WidgetBase<T>, IHostingWidget
        where T : System.Windows.FrameworkElement, IHostingControl
    {
        public const string ChildrenPropertyName = "Children";

        /// <summary>
        /// AddChild keeps this list in ascending ZOrder by inserting each new child before the
        /// first child with a strictly greater level, so children with equal levels stay in the
        /// order they were added.
        /// </summary>
        private readonly IList<IWidget> children = new List<IWidget>();

        public ContentWidget(string name, T control)
            : base(name, control)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", MessageId = "System.Collections.ObjectModel.ReadOnlyCollection`1<MainConsole.IWidget>")]
        public ReadOnlyCollection<IWidget> Children
        {
            // Builds a new sorted snapshot on every read, so callers can enumerate it while
            // children are added or removed. OrderBy is stable, so children with equal levels keep
            // their list order.
            get { return children.OrderBy(x => x.ZOrder).ToList().AsReadOnly(); }
        }

        public override IWidget GetChildWidget(string name)
        {
            // Searches direct children only, in ZOrder order, and returns null when no name
            // matches.
            return Children.FirstOrDefault(widget => widget.Name == name);
        }

        public void AddChild(IWidget child)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            // A null level keeps the child's own ZOrder, so a child that is already hosted is left
            // as it is.
            AddChild(child, null);
        }

        public void AddChild(IWidget child, int zLevel)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            // The cast picks the nullable overload instead of calling this one again.
            AddChild(child, (int?)zLevel);
        }

        /// <summary>
        /// Example: children at levels 1, 3, 3 and 5 and a new child at level 3. FirstOrDefault
        /// finds the level-5 child at index 3, so the new child is inserted there, after both
        /// existing 3s.
        /// </summary>
        public void AddChild(IWidget child, int? zLevel)
        {
            int zLvl = zLevel ?? child.ZOrder;
            if (Children.Contains(child))
            {
                // A child already hosted at the requested level is left untouched. At any other
                // level it is removed, which also detaches its control, and then reinserted at the
                // new position.
                if (child.ZOrder == zLvl)
                {
                    return;
                }
                RemoveChild(child);
            }
            IWidget baseWidget = children.FirstOrDefault(widget => widget.ZOrder > zLvl);
            if (baseWidget != null)
            {
                children.Insert(children.IndexOf(baseWidget), child);
            }
            else
            {
                children.Add(child);
            }
            // The new level is written to the child only after the list position has been chosen,
            // so the search above compares against the old children's levels only.
            child.ZOrder = zLvl;
            child.Parent = this;
            WidgetControl.AddChild(child.Control, zLvl);
        }

        public void RemoveChild(IWidget child)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            // Nothing happens when the child is not in the list.
            if (children.Remove(child))
            {
                // Parent is cleared only while it still points here, so a child that has already
                // been given another parent keeps it.
                if (child.Parent == this)
                {
                    child.Parent = null;
                }
                WidgetControl.RemoveChild(child.Control);
            }
        }

        public void RemoveChildren()
        {
            // Iterates over an array copy because RemoveChild changes the list during the loop.
            foreach (IWidget widget in children.ToArray())
            {
                RemoveChild(widget);
            }
        }

        public override void BindObject(Object obj)
        {
            BindedObject = obj;
            foreach (IWidget child in Children)
            {
                child.BindObject(obj);
            }
        }

        public override void UnbindObject()
        {
            BindedObject = null;
            foreach (IWidget child in Children)
            {
                child.UnbindObject();
            }
        }

        public override void SetProperty(string name, Object value)
        {
            // Only a sequence of widgets under the name "Children" is handled here. Each widget is
            // added at its own ZOrder, and any other name or value goes to the base class.
            if (name == ChildrenPropertyName && value is IEnumerable<IWidget>)
            {
                foreach (IWidget childWidget in (IEnumerable<IWidget>)value)
                {
                    AddChild(childWidget);
                }
            }
            else
            {
                base.SetProperty(name, value);
            }
        }

        public override bool OnKeyDown(int code, bool shift, bool alt, bool ctrl)
        {
            // A hidden container handles no keys, even if its children are visible.
            if (!Visible)
            {
                return false;
            }
            var toHandle = new List<IWidget>(Children);
            // Reversing the list puts the top-most child first. The loop stops at the first child
            // that returns true, and hidden or null children are skipped.
            toHandle.Reverse();
            foreach (IWidget child in toHandle)
            {
                if (child != null && child.Visible && child.OnKeyDown(code, shift, alt, ctrl))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
