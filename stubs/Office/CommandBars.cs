// Stand-in for the Office command bars (office.dll, Microsoft.Office.Core): menu bar, toolbars and
// their buttons and pop-up menus, held in memory; Execute() does what a click does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoBarPosition
    {
        msoBarLeft = 0,
        msoBarTop = 1,
        msoBarRight = 2,
        msoBarBottom = 3,
        msoBarFloating = 4,
        msoBarPopup = 5,
        msoBarMenuBar = 6
    }

    public enum MsoBarType
    {
        msoBarTypeNormal = 0,
        msoBarTypeMenuBar = 1,
        msoBarTypePopup = 2
    }

    public enum MsoControlType
    {
        msoControlCustom = 0,
        msoControlButton = 1,
        msoControlPopup = 10
    }

    public enum MsoButtonState
    {
        msoButtonUp = 0,
        msoButtonDown = -1,
        msoButtonMixed = 2
    }

    public enum MsoButtonStyle
    {
        msoButtonAutomatic = 0,
        msoButtonIcon = 1,
        msoButtonCaption = 2,
        msoButtonIconAndCaption = 3
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : IEnumerable
    {
        private readonly List<CommandBar> bars = new List<CommandBar>();

        public CommandBars()
        {
            CommandBar menuBar = Add("Menu Bar", MsoBarPosition.msoBarTop, true, false);
            menuBar.Type = MsoBarType.msoBarTypeMenuBar;
            menuBar.Visible = true;
        }

        public int Count
        {
            get { return bars.Count; }
        }

        /// <summary>
        /// A bar by its 1-based index or its name; a missing one throws ArgumentException as Office does.
        /// </summary>
        public CommandBar this[object Index]
        {
            get
            {
                foreach (CommandBar bar in bars)
                {
                    if ((Index is string && string.Equals(bar.Name, (string)Index, StringComparison.OrdinalIgnoreCase)) ||
                        (!(Index is string) && bar.Index == Convert.ToInt32(Index)))
                    {
                        return bar;
                    }
                }
                throw new ArgumentException("Value does not fall within the expected range.");
            }
        }

        public CommandBar Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null)
        {
            CommandBar bar = new CommandBar(this, Name as string ?? "Custom " + (bars.Count + 1));
            if (Position is MsoBarPosition)
            {
                bar.Position = (MsoBarPosition)Position;
            }
            bars.Add(bar);
            return bar;
        }

        internal void Remove(CommandBar bar)
        {
            bars.Remove(bar);
        }

        internal int IndexOf(CommandBar bar)
        {
            return bars.IndexOf(bar) + 1;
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
            NameLocal = name;
            Enabled = true;
            Position = MsoBarPosition.msoBarTop;
            Controls = new CommandBarControls(this);
        }

        public string Name { get; set; }
        public string NameLocal { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public MsoBarPosition Position { get; set; }
        public MsoBarType Type { get; internal set; }
        public CommandBarControls Controls { get; private set; }

        public int Index
        {
            get { return parent.IndexOf(this); }
        }

        public void Delete()
        {
            parent.Remove(this);
        }
    }

    public class CommandBarControls : IEnumerable
    {
        private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        internal CommandBarControls(object parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// The CommandBar or CommandBarPopup these controls belong to.
        /// </summary>
        public object Parent { get; private set; }

        public int Count
        {
            get { return controls.Count; }
        }

        /// <summary>
        /// A control by its 1-based index or its caption; a missing one throws ArgumentException.
        /// </summary>
        public CommandBarControl this[object Index]
        {
            get
            {
                foreach (CommandBarControl control in controls)
                {
                    if ((Index is string && string.Equals(control.Caption, (string)Index, StringComparison.OrdinalIgnoreCase)) ||
                        (!(Index is string) && control.Index == Convert.ToInt32(Index)))
                    {
                        return control;
                    }
                }
                throw new ArgumentException("Value does not fall within the expected range.");
            }
        }

        /// <summary>
        /// Adds a button (msoControlButton, the default) or a pop-up menu (msoControlPopup), at the end
        /// or before the 1-based position given as Before.
        /// </summary>
        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            CommandBarControl control;
            if (Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup)
            {
                control = new CommandBarPopup(this);
            }
            else
            {
                control = new CommandBarButton(this);
            }
            control.Parameter = Parameter as string;
            if (Before is int && (int)Before >= 1 && (int)Before <= controls.Count)
            {
                controls.Insert((int)Before - 1, control);
            }
            else
            {
                controls.Add(control);
            }
            return control;
        }

        internal void Remove(CommandBarControl control)
        {
            controls.Remove(control);
        }

        internal int IndexOf(CommandBarControl control)
        {
            return controls.IndexOf(control) + 1;
        }

        public IEnumerator GetEnumerator()
        {
            return controls.ToArray().GetEnumerator();
        }
    }

    public abstract class CommandBarControl
    {
        private readonly CommandBarControls owner;

        internal CommandBarControl(CommandBarControls owner)
        {
            this.owner = owner;
            Visible = true;
            Enabled = true;
            Caption = string.Empty;
            Tag = string.Empty;
        }

        public string Caption { get; set; }
        public string Tag { get; set; }
        public string Parameter { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public abstract MsoControlType Type { get; }

        /// <summary>
        /// The CommandBar or CommandBarPopup holding this control.
        /// </summary>
        public object Parent
        {
            get { return owner.Parent; }
        }

        public int Index
        {
            get { return owner.IndexOf(this); }
        }

        public void Delete(object Temporary = null)
        {
            owner.Remove(this);
        }

        /// <summary>
        /// Does what a click on the control does.
        /// </summary>
        public abstract void Execute();
    }

    public class CommandBarButton : CommandBarControl
    {
        internal CommandBarButton(CommandBarControls owner)
            : base(owner)
        {
            State = MsoButtonState.msoButtonUp;
        }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public MsoButtonState State { get; set; }
        public MsoButtonStyle Style { get; set; }
        public int FaceId { get; set; }

        public override MsoControlType Type
        {
            get { return MsoControlType.msoControlButton; }
        }

        /// <summary>
        /// Raises Click, as a click on an enabled button does.
        /// </summary>
        public override void Execute()
        {
            bool cancelDefault = false;
            if (Enabled && Click != null)
            {
                Click(this, ref cancelDefault);
            }
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        internal CommandBarPopup(CommandBarControls owner)
            : base(owner)
        {
            Controls = new CommandBarControls(this);
        }

        public CommandBarControls Controls { get; private set; }

        public override MsoControlType Type
        {
            get { return MsoControlType.msoControlPopup; }
        }

        /// <summary>
        /// Opening a pop-up menu does nothing in memory.
        /// </summary>
        public override void Execute()
        {
        }
    }
}
