// Stand-in for NetOffice.OfficeApi, the API that all Office hosts share: the ribbon's control and
// UI, and the command bars of Office 2007's classic interface, kept as plain objects with their
// controls, captions and states.
using System;
using System.Collections.Generic;
using System.Linq;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi.Enums
{
    public enum MsoButtonState { msoButtonUp = 0, msoButtonDown = -1 }
    public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4 }
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }
    public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }
}

namespace NetOffice.OfficeApi
{
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string controlId);
    }

    public delegate void CommandBarButton_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);
    public delegate void CommandBars_OnUpdateEventHandler();

    public class CommandBars : COMObject
    {
        private readonly List<CommandBar> _Bars = new List<CommandBar> { new CommandBar("Menu Bar") };

        /// <summary>
        /// A name that is not found gives null here, unlike Office, which raises an error; an int
        /// is read as a 1-based position.
        /// </summary>
        public CommandBar this[object name] => name is int index ? _Bars[index - 1] : _Bars.FirstOrDefault(b => b.Name == (string)name);
        public int Count => _Bars.Count;

        /// <summary>
        /// The menuBar and temporary arguments are ignored, so the new bar never replaces the
        /// active menu bar.
        /// </summary>
        public CommandBar Add(object name, object position = null, object menuBar = null, object temporary = null)
        {
            var bar = new CommandBar((string)name) { Position = (MsoBarPosition)(position ?? MsoBarPosition.msoBarTop) };
            _Bars.Add(bar);
            return bar;
        }

        public event CommandBars_OnUpdateEventHandler OnUpdateEvent;

        /// <summary>Office raises OnUpdate when the command bars change.</summary>
        public void RaiseOnUpdate() => OnUpdateEvent?.Invoke();
    }

    public class CommandBar : COMObject
    {
        internal CommandBar(string name) { Name = name; }
        public string Name { get; }
        public CommandBarControls Controls { get; } = new CommandBarControls();
        public MsoBarPosition Position { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int RowIndex { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// Empty body: the bar stays in CommandBars, unlike Office, where Delete removes a custom
        /// command bar.
        /// </summary>
        public void Delete() { }
    }

    public class CommandBarControls : COMObject, IEnumerable<CommandBarControl>
    {
        internal readonly List<CommandBarControl> List = new List<CommandBarControl>();

        public int Count => List.Count;
        public CommandBarControl this[int index] => List[index - 1];

        /// <summary>Adds a button or popup before the 1-based index, or at the end.</summary>
        public CommandBarControl Add(object type = null, object id = null, object parameter = null, object before = null, object temporary = null)
        {
            // The id, parameter and temporary arguments are ignored: only blank buttons or popups
            // are made, never copies of built-in controls.
            CommandBarControl control = (MsoControlType)(type ?? MsoControlType.msoControlButton) == MsoControlType.msoControlPopup ? (CommandBarControl)new CommandBarPopup() : new CommandBarButton();
            control.Owner = this;
            int index = before == null ? List.Count : Math.Min(Convert.ToInt32(before) - 1, List.Count);
            List.Insert(index, control);
            return control;
        }

        public IEnumerator<CommandBarControl> GetEnumerator() => List.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CommandBarControl : COMObject
    {
        private static int _NextInstanceId;
        internal CommandBarControls Owner;
        public int InstanceId { get; } = ++_NextInstanceId;
        public string accName => Caption;
        public string Caption { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        public string Tag { get; set; }
        public string TooltipText { get; set; }
        public int Index => Owner.List.IndexOf(this) + 1;
        public void Delete(object temporary = null) => Owner.List.Remove(this);
    }

    public class CommandBarButton : CommandBarControl
    {
        public MsoButtonState State { get; set; }
        public int FaceId { get; set; }
        public NetOffice.OfficeApi.Enums.MsoButtonStyle Style { get; set; }

        public event CommandBarButton_ClickEventHandler ClickEvent;

        /// <summary>Clicks the button as the user does.</summary>
        public void Execute()
        {
            bool cancelDefault = false;
            ClickEvent?.Invoke(this, ref cancelDefault);
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }
}

namespace NetOffice.OfficeApi.Tools
{
    // The report writer imports this namespace and calls nothing in it.
    public static class ToolsNamespace { }
}

namespace NetOffice.OfficeApi.Tools.Utils
{
    // The report writer imports this namespace and calls nothing in it.
    public static class UtilsNamespace { }
}
