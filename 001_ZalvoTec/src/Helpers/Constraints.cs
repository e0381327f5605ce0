/*
 * Fluent extension methods for a Xamarin.Forms RelativeLayout. Each method sets one attached
 * constraint on a view and returns the same view, so calls can be chained after the views are
 * added. The ...AfterSized methods wait for the view's first SizeChanged event and set the
 * constraint then, through a one-shot handler. The centering helpers build on them because their
 * formulas need the view's own measured width or height.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZalvoTec.Helpers
{
    public static class Constraints
    {
        /// <summary>
        /// Adds every view with X fixed at 0 and no Y, width or height constraint. The extension
        /// methods below then replace whichever constraints they set.
        /// </summary>
        public static void Add(this RelativeLayout.IRelativeList<View> relativeList, params View[] views)
        {
            views.ForEach(v => relativeList.Add(v, Constraint.Constant(0), null, null, null));
        }

        /// <summary>
        /// The measure delegate receives the parent layout and is evaluated by the layout during
        /// its passes, not once here.
        /// </summary>
        public static View XRelativeToParent(this View view, Func<RelativeLayout, double> measure)
        {
            RelativeLayout.SetXConstraint(view, Constraint.RelativeToParent(measure));
            return view;
        }

        public static View YRelativeToParent(this View view, Func<RelativeLayout, double> measure)
        {
            RelativeLayout.SetYConstraint(view, Constraint.RelativeToParent(measure));
            return view;
        }

        public static View WidthRelativeToParent(this View view, Func<RelativeLayout, double> measure)
        {
            RelativeLayout.SetWidthConstraint(view, Constraint.RelativeToParent(measure));
            return view;
        }

        public static View HeightRelativeToParent(this View view, Func<RelativeLayout, double> measure)
        {
            RelativeLayout.SetHeightConstraint(view, Constraint.RelativeToParent(measure));
            return view;
        }

        /// <summary>
        /// Same pattern, but measure also receives toView, so a position or size can follow a
        /// sibling's bounds.
        /// </summary>
        public static View XRelativeTo(this View view, View toView, Func<RelativeLayout, View, double> measure)
        {
            RelativeLayout.SetXConstraint(view, Constraint.RelativeToView(toView, measure));
            return view;
        }

        public static View YRelativeTo(this View view, View toView, Func<RelativeLayout, View, double> measure)
        {
            RelativeLayout.SetYConstraint(view, Constraint.RelativeToView(toView, measure));
            return view;
        }

        public static View WidthRelativeTo(this View view, View toView, Func<RelativeLayout, View, double> measure)
        {
            RelativeLayout.SetWidthConstraint(view, Constraint.RelativeToView(toView, measure));
            return view;
        }

        public static View HeightRelativeTo(this View view, View toView, Func<RelativeLayout, View, double> measure)
        {
            RelativeLayout.SetHeightConstraint(view, Constraint.RelativeToView(toView, measure));
            return view;
        }

        /// <summary>
        /// The one-shot handler removes itself on the first SizeChanged, so the constraint is set
        /// once and later size changes don't set it again. Nothing is set if the view never changes
        /// size.
        /// </summary>
        public static View XAfterSized(this View view, Constraint constraint)
        {
            view.SizeChanged += OneShotEventHandler.Create("SizeChanged", (s, e) =>
            {
                RelativeLayout.SetXConstraint(view, constraint);
            });
            return view;
        }

        public static View YAfterSized(this View view, Constraint constraint)
        {
            view.SizeChanged += OneShotEventHandler.Create("SizeChanged", (s, e) =>
            {
                RelativeLayout.SetYConstraint(view, constraint);
            });
            return view;
        }

        public static View WidthAfterSized(this View view, Constraint constraint)
        {
            view.SizeChanged += OneShotEventHandler.Create("SizeChanged", (s, e) =>
            {
                RelativeLayout.SetWidthConstraint(view, constraint);
            });
            return view;
        }

        public static View HeightAfterSized(this View view, Constraint constraint)
        {
            view.SizeChanged += OneShotEventHandler.Create("SizeChanged", (s, e) =>
            {
                RelativeLayout.SetHeightConstraint(view, constraint);
            });
            return view;
        }

        /// <summary>
        /// Example: a parent width of 400 and a view width of 100 give x = (400 - 100) * 0.5 = 150.
        /// view.Width is read when the constraint is evaluated, not when it is created.
        /// </summary>
        public static View CenterHorizontal(this View view)
        {
            view.XAfterSized(Constraint.RelativeToParent(p => ((p.Width - view.Width)) * 0.5));
            return view;
        }

        public static View CenterVertical(this View view)
        {
            view.YAfterSized(Constraint.RelativeToParent(p => ((p.Height - view.Height)) * 0.5));
            return view;
        }

        /// <summary>
        /// Registers two separate one-shot SizeChanged handlers, one for each axis.
        /// </summary>
        public static View Center(this View view)
        {
            view.CenterHorizontal();
            view.CenterVertical();
            return view;
        }

        /// <summary>
        /// Centers on another view's bounds: if rv is centered at x = 200 and this view is 60 wide,
        /// x = 200 - 30 = 170.
        /// </summary>
        public static View CenterHorizontalIn(this View view, View v)
        {
            view.XAfterSized(Constraint.RelativeToView(v, (p, rv) => rv.Bounds.Center.X - view.Width * 0.5));
            return view;
        }

        public static View CenterVerticalIn(this View view, View v)
        {
            view.YAfterSized(Constraint.RelativeToView(v, (p, rv) => rv.Bounds.Center.Y - view.Height * 0.5));
            return view;
        }

        public static View CenterIn(this View view, View v)
        {
            view.CenterHorizontalIn(v);
            view.CenterVerticalIn(v);
            return view;
        }
    }
}
