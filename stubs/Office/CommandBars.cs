// Stand-in for the Office command bars (office.dll, Microsoft.Office.Core): menu bar, toolbars and
// their buttons and pop-up menus, held in memory; Execute() does what a click does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoBarPosition
    {
        msoBarTop = 1
    }

    public enum MsoControlType
    {
        msoControlButton = 1,
        msoControlPopup = 10
    }

    public enum MsoButtonState
    {
        msoButtonUp = 0,
        msoButtonDown = -1
    }

    public enum MsoButtonStyle
    {
        msoButtonCaption = 2
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : IEnumerable
    {
        private readonly List<CommandBar> bars = new List<CommandBar>();

        public CommandBars()
        {
            Add("Menu Bar", MsoBarPosition.msoBarTop, true, false);
        }

        /// <summary>
        /// A bar by its name; a missing one throws ArgumentException as Office does.
        /// </summary>
        public CommandBar this[object Index]
        {
            get
            {
                foreach (CommandBar bar in bars)
                {
                    // Index is cast to string, so a number throws here, while Office also accepts
                    // a position counted from 1.
                    if (string.Equals(bar.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
                    {
                        return bar;
                    }
                }
                throw new ArgumentException("Value does not fall within the expected range.");
            }
        }

        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            // Position, MenuBar and Temporary have no effect here, unlike in Office.
            CommandBar bar = new CommandBar(this, Name as string);
            bars.Add(bar);
            return bar;
        }

        internal void Remove(CommandBar bar)
        {
            bars.Remove(bar);
        }

        public IEnumerator GetEnumerator()
        {
            return bars.ToArray().GetEnumerator();
        }
    }

    public class CommandBar
    {
        private readonly CommandBars parent;

        internal CommandBar(CommandBars parent, string name)
        {
            this.parent = parent;
            Name = name;
            Controls = new CommandBarControls();
        }

        public string Name { get; }
        public bool Visible { get; set; }
        public CommandBarControls Controls { get; private set; }

        public void Delete()
        {
            parent.Remove(this);
        }
    }

    public class CommandBarControls : IEnumerable
    {
        private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        /// <summary>
        /// Adds a button (msoControlButton, the default) or a pop-up menu (msoControlPopup) at the end.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarControl control;
            // Id, Parameter, Before and Temporary are ignored here, while Office inserts before
            // Before and uses Id for built-in controls.
            if (Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup)
            {
                control = new CommandBarPopup();
            }
            else
            {
                control = new CommandBarButton();
            }
            controls.Add(control);
            return control;
        }

        public IEnumerator GetEnumerator()
        {
            return controls.ToArray().GetEnumerator();
        }
    }

    public abstract class CommandBarControl
    {
        internal CommandBarControl()
        {
            Caption = string.Empty;
            Tag = string.Empty;
        }

        public string Caption { get; set; }
        public string Tag { get; set; }

        /// <summary>
        /// Does what a click on the control does.
        /// </summary>
        public abstract void Execute();
    }

    public class CommandBarButton : CommandBarControl
    {
        internal CommandBarButton()
        {
            State = MsoButtonState.msoButtonUp;
        }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public MsoButtonState State { get; set; }
        public MsoButtonStyle Style { get; set; }

        /// <summary>
        /// Raises Click, as a click on the button does.
        /// </summary>
        public override void Execute()
        {
            bool cancelDefault = false;
            if (Click != null)
            {
                Click(this, ref cancelDefault);
            }
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        internal CommandBarPopup()
        {
            Controls = new CommandBarControls();
        }

        public CommandBarControls Controls { get; private set; }

        /// <summary>
        /// Opening a pop-up menu does nothing in memory.
        /// </summary>
        public override void Execute()
        {
        }
    }
}
