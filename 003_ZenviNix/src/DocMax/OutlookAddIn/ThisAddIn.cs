/*
 * Hosts the Outlook COM add-in. It starts shared state in DocMaxOutlookGlobals, hooks application,
 * Sent Items, explorer and inspector events, and exposes the callbacks named by the embedded
 * ribbon XML. When Outlook reports version 12 it also builds classic command-bar menus and
 * toolbars for each explorer, tracked by ControlReferenceManager so handlers, captions, states and
 * visibility can be refreshed in every window whenever the globals raise update events. A send
 * choice made in a compose window is moved off the mail item at send time, kept by conversation
 * index, and consumed when the sent copy reaches Sent Items, where DocumentAdder adds it.
 */
using NetOffice;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.Tools;
using ZenviNix.Core.IO;
using ZenviNix.DocMax.OutlookAddIn.DocMax;
using ZenviNix.DocMax.OutlookAddIn.Wrappers;
using ZenviNix.FileFormat.Office;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Xml;
using ZenviNix.Core.Logging;
using NetOffice.OfficeApi;
// WPF does not run on Mono, so the add-in's messages use the Windows Forms message box.
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButton = System.Windows.Forms.MessageBoxButtons;
using MessageBoxImage = System.Windows.Forms.MessageBoxIcon;

namespace ZenviNix.DocMax.OutlookAddIn
{
	/// <summary> Serves as the Add-In main class.
	/// </summary>
	[COMAddin("ZenviNix.OutlookAddIn", "ZenviNix add-in for Outlook", 3)]
	[Guid("E8180CD3-8D54-4472-8292-54A30207027F"), ProgId("ZenviNix.OutlookAddIn"), ComVisible(true)]
	public class ThisAddIn : NetOffice.OutlookApi.Tools.COMAddin
	{
	    #region Classic UI

	    #region Types

	    #region Private

	    /// <summary>
	    /// Pairs a command-bar control with the explorer that owns it and the role it plays, so the
	    /// manager can find, filter and unhook controls by role or by window. Identity is the
	    /// control's InstanceId, captured at construction, so a button passed into a click handler
	    /// is matched by id rather than by wrapper reference.
	    /// </summary>
	    private class ControlReference<R, T>
	        where T : CommandBarControl
        {
            #region Constructors

            public ControlReference(Explorer explorer, R refType, T control)
                {
	            Id = control.InstanceId;
                Explorer = explorer;
                RefType = refType;
                Control = control;
            }

            #endregion

            #region Properties

            public Int32 Id { get; set; }

            public Explorer Explorer { get; private set; }

            public R RefType { get; private set; }

            public T Control { get; private set; }

            #endregion

            #region Public methods

            /// <summary>
            /// Produces diagnostic text of type, role, caption and the owning explorer's Left
            /// position, for example "ButtonReference DriveButton - Alpha  Explorer.Left=120"; the
            /// caption falls back to "&lt;unknown&gt;" when reading it throws.
            /// </summary>
            public override string ToString()
                {
                String caption = "<unknown>";
                try
                    {
                    caption = Control.Caption;
                    }
                catch
                    {
                    // If the control has been deleted don't do anything - not sure if this is the right way to do it but it will do
                    }
                return GetType().Name + " " + RefType.ToString() + " - " + caption + "  Explorer.Left=" + Explorer.Left;
                }

	        /// <summary>
	        /// GetButtonReferenceType and GetExplorerForControl use this id comparison to map a
	        /// clicked or enumerated button back to its registered entry.
	        /// </summary>
	        public Boolean IsEqual(CommandBarButton button)
		        {
	            return button.InstanceId == Id;
		        }

	        #endregion
        }

	    /// <summary>
	    /// Keeps the click handler that was attached at registration, alongside the role and the
	    /// owning explorer.
	    /// </summary>
	    private class ButtonReference : ControlReference<ButtonReferenceType, CommandBarButton>
	        {
	        #region Constructors

	        public ButtonReference(Explorer explorer, ButtonReferenceType refType, CommandBarButton button, CommandBarButton_ClickEventHandler eventHandler)
	            : base(explorer, refType, button)
	            {
	            EventHandler = eventHandler;
	            }

	        #endregion

	        #region Properties

	        public CommandBarButton_ClickEventHandler EventHandler { get; set; }

	        #endregion
	        }

	    /// <summary>
	    /// Popups carry no handler; they are tracked so their Controls collections can be located
	    /// per role and explorer when drive and profile buttons are filled in or cleared.
	    /// </summary>
	    private class PopupReference : ControlReference<PopupReferenceType, CommandBarPopup>
	        {
	        #region Constructors

	        public PopupReference(Explorer explorer, PopupReferenceType refType, CommandBarPopup popup)
	            : base(explorer, refType, popup)
	            {
	            }

	        #endregion
	        }

	    /// <summary>
	    /// Each role has one entry in the handler table filled by Initialize_Classic, and
	    /// RegisterButton looks the role up there, so a new value needs a matching
	    /// RegisterButtonEventHandler call.
	    /// </summary>
	    private enum ButtonReferenceType
		    {
		    NoDrivesFoundLabel,             // Label shown to the user declaring there are no drives available
			RetryDrivesAndProfilesButton,   // Button shown to the user to trigger drives and profiles refresh
			ProfileLabel,                   // Label showing profile is required
		    DriveButton,                    // Drive selection button
		    DrivesRefreshButton,            // Refresh drives button
		    ProfileButton,                  // Profile selection button
			ProfilesRefreshButton,          // Refresh profiles button
			OptionAddEmailButton,           // 'Add Email' checkbox button
			OptionIncludeAttachmentsButton, // 'Include Attachments' checkbox button
			OptionAddAttachmentsButton,     // 'Add Attachments' checkbox button
		    AddWithProfileButton,           // Add email with currently selected profile
		    AddWithDetailsButton,           // Add email with additional details
		    SettingsButton                  // Settings button
		    }

	    /// <summary>
	    /// Roles for the two classic submenus; drive and profile buttons are inserted into the
	    /// Controls collections of popups with these roles.
	    /// </summary>
	    private enum PopupReferenceType
		    {
		    DriveMenu,      // Drive selection menu
		    ProfileMenu     // Profile selection menu
		    }

	    /// <summary>
	    /// Registry of all classic-UI controls across explorers. An explorer must be registered
	    /// before any of its buttons or menus, because RegisterButton and RegisterMenu throw
	    /// otherwise. A click handler must be registered for each role before any button of that
	    /// role is added. The list properties flatten every explorer's controls of one role, so
	    /// UpdateControlsStatuses can update all windows in one pass.
	    /// </summary>
	    private class ControlReferenceManager
	        {
	        #region Private fields

	        /// <summary>
	        /// Explorers whose controls may be registered; RegisterExplorer rejects a second
	        /// registration of the same object.
	        /// </summary>
	        private readonly List<Explorer> _Explorers = new List<Explorer>();
	        /// <summary>
	        /// All live button entries in creation order; deregistration removes entries and
	        /// detaches their handlers.
	        /// </summary>
	        public List<ButtonReference> _ButtonRefs = new List<ButtonReference>();
	        private readonly List<PopupReference> _PopupRefs = new List<PopupReference>();

	        /// <summary>
	        /// One handler per role, null for labels. It is filled once and read on every
	        /// registration and deregistration, so a role missing here makes those calls throw
	        /// KeyNotFoundException.
	        /// </summary>
	        private readonly Dictionary<ButtonReferenceType, CommandBarButton_ClickEventHandler> _EventHandlerLookup = new Dictionary<ButtonReferenceType, CommandBarButton_ClickEventHandler>();

	        #endregion

	        #region Properties

	        /// <summary>
	        /// Each of these properties builds a new list on every read by filtering the entries,
	        /// so callers may iterate the result while the manager's own lists change.
	        /// </summary>
	        public List<CommandBarButton> Labels_NoDrivesFound => GetButtonList(ButtonReferenceType.NoDrivesFoundLabel);

	        public List<CommandBarButton> Labels_Profile => GetButtonList(ButtonReferenceType.ProfileLabel);

			public List<CommandBarButton> Buttons_RetryDrivesAndProfiles => GetButtonList(ButtonReferenceType.RetryDrivesAndProfilesButton);

			public List<CommandBarButton> Buttons_Drive => GetButtonList(ButtonReferenceType.DriveButton);

            public List<CommandBarButton> Buttons_DrivesRefresh => GetButtonList(ButtonReferenceType.DrivesRefreshButton);

            public List<CommandBarButton> Buttons_Profile => GetButtonList(ButtonReferenceType.ProfileButton);

			public List<CommandBarButton> Buttons_ProfilesRefresh => GetButtonList(ButtonReferenceType.ProfilesRefreshButton);

		    public List<CommandBarButton> Buttons_OptionAddEmail => GetButtonList(ButtonReferenceType.OptionAddEmailButton);

		    public List<CommandBarButton> Buttons_OptionIncludeAttachments => GetButtonList(ButtonReferenceType.OptionIncludeAttachmentsButton);

		    public List<CommandBarButton> Buttons_OptionAddAttachments => GetButtonList(ButtonReferenceType.OptionAddAttachmentsButton);

			public List<CommandBarButton> Buttons_AddWithProfile => GetButtonList(ButtonReferenceType.AddWithProfileButton);

		    public List<CommandBarButton> Buttons_AddWithDetails => GetButtonList(ButtonReferenceType.AddWithDetailsButton);

		    public List<CommandBarButton> Buttons_Settings => GetButtonList(ButtonReferenceType.SettingsButton);

		    public List<CommandBarPopup> Popups_DriveMenu => GetPopupList(PopupReferenceType.DriveMenu);

		    public List<CommandBarPopup> Popups_ProfileMenu => GetPopupList(PopupReferenceType.ProfileMenu);

            /// <summary>
            /// Returns the Controls collections of one explorer's drive popups, or of all
            /// explorers' drive popups when explorer is null; drive buttons are added to and
            /// cleared from these collections.
            /// </summary>
            public List<CommandBarControls> GetDriveListControlCollections(Explorer explorer) => GetPopupControlCollections(PopupReferenceType.DriveMenu, explorer);

            public List<CommandBarControls> GetProfileListControlCollections(Explorer explorer) => GetPopupControlCollections(PopupReferenceType.ProfileMenu, explorer);

            public List<CommandBarButton> GetButtonList(ButtonReferenceType buttonRefType) => _ButtonRefs.Where(br => br.RefType == buttonRefType).Select(br => br.Control).ToList();

            /// <summary>
            /// A null explorer disables the window filter; otherwise popups are matched by
            /// reference to the given explorer object.
            /// </summary>
            public List<CommandBarPopup> GetPopupList(PopupReferenceType popupRefType, Explorer explorer = null) => _PopupRefs.Where(pr => pr.RefType == popupRefType).Where(pr => explorer == null || pr.Explorer == explorer).Select(pr => pr.Control).ToList();

            public List<CommandBarControls> GetPopupControlCollections(PopupReferenceType popupRefType, Explorer explorer = null) => GetPopupList(popupRefType, explorer).Select(dlm => dlm.Controls).ToList();

	        /// <summary>
	        /// A read-only view over the live list, not a copy, so it reflects later registrations.
	        /// </summary>
	        public ReadOnlyCollection<Explorer> Explorers => new ReadOnlyCollection<Explorer>(_Explorers);

	        #endregion

	        #region Public methods

	        /// <summary>
	        /// Rejects null and a repeat registration of the same explorer object.
	        /// </summary>
	        public void RegisterExplorer(Explorer explorer)
	            {
	            if (explorer == null)
	                {
	                throw new ArgumentNullException("explorer");
	                }

	            if (_Explorers.Contains(explorer))
	                {
	                throw new Exception("Explorer already registered.");
	                }

	            _Explorers.Add(explorer);
	            }

	        /// <summary>
	        /// Rejects null and an explorer that is not registered; DisposeClassicUIControls calls
	        /// this after the explorer's buttons and menus are gone.
	        /// </summary>
	        public void DeregisterExplorer(Explorer explorer)
	            {
	            if (explorer == null)
	                {
	                throw new ArgumentNullException("explorer");
	                }

	            if (!_Explorers.Contains(explorer))
	                {
	                throw new Exception("Explorer already registered.");
	                }

	            _Explorers.Remove(explorer);
	            }

	        /// <summary>
	        /// Dictionary.Add throws on a repeated role, so this runs once per role;
	        /// Initialize_Classic guards the calls with _Initialized.
	        /// </summary>
	        public void RegisterButtonEventHandler(ButtonReferenceType controlRefType, CommandBarButton_ClickEventHandler eventHandler)
		        {
				_EventHandlerLookup.Add(controlRefType, eventHandler);
		        }

			
		    // Control registration
	        public void RegisterButton(Explorer explorer, ButtonReferenceType buttonRefType, CommandBarButton button)
		        {
		        // The explorer must already be registered; CreateClassicUI ensures this by calling
		        // Initialize_Classic before creating any control.
		        if (!_Explorers.Contains(explorer))
		            {
		            throw new Exception("Explorer mismatch.");
		            }

		        // A role with a null handler, such as a label, is stored with nothing attached.
		        // Deregistration reads the same table, so the handler it removes matches the one
		        // added here as long as the table is unchanged.
		        CommandBarButton_ClickEventHandler eventHandler = _EventHandlerLookup[buttonRefType];
		        if (eventHandler != null)
		            {
		            button.ClickEvent += eventHandler;
		            }

		        ButtonReference buttonRef = new ButtonReference(explorer, buttonRefType, button, eventHandler);
				
		        _ButtonRefs.Add(buttonRef);
		        }

	        public void RegisterMenu(Explorer explorer, PopupReferenceType popupRefType, CommandBarPopup menu)
		        {
		        // Same explorer check as RegisterButton; a menu gets a tracked entry and no
		        // handler.
		        if (!_Explorers.Contains(explorer))
		            {
		            throw new Exception("Explorer mismatch.");
		            }

		        PopupReference popupRef = new PopupReference(explorer, popupRefType, menu);

		        _PopupRefs.Add(popupRef);
                }

			/// <summary>  
	        /// Deregister any button reference for the specified reference type.
	        /// </summary>
	        public void DeregisterButtonsForReferenceType(ButtonReferenceType controlRefType)
	            {
	            // Used before rebuilding drive or profile buttons, so stale entries in every
	            // explorer are dropped and their handlers detached.
	            DeregisterButtonsForFilter(cr => cr.RefType == controlRefType);
	            }

	        public void DeregisterButtonsForExplorer(Explorer explorer)
	            {
	            // Called when an explorer closes, so none of its buttons stay in the role lists
	            // read by UpdateControlsStatuses.
	            DeregisterButtonsForFilter(e => e.Explorer == explorer);
	            }

	        public void DeregisterMenusForExplorer(Explorer explorer)
	            {
	            // Drops the closing explorer's popups, so later drive and profile rebuilds no
	            // longer target its menus.
	            DeregisterMenusForFilter(e => e.Explorer == explorer);
	            }

	        public ButtonReferenceType GetButtonReferenceType(CommandBarButton button)
		        {
		        // Single throws unless exactly one entry has the button's InstanceId, so every
		        // button in a collection being cleared must have been registered once through
		        // AddButton.
		        return _ButtonRefs.Single(br => br.IsEqual(button)).RefType;
		        }

	        public Explorer GetExplorerForControl(CommandBarButton button)
		        {
		        // Maps a clicked button back to the explorer it was created for, so an action uses
		        // that window's selection.
		        return _ButtonRefs.FirstOrDefault(cr => cr.IsEqual(button)).Explorer;
		        }
	        #endregion

	        #region Private methods

	        #region Deregister

	        /// <summary>
	        /// Removes matching entries in place. After RemoveAt, the next entry moves into slot i,
	        /// so i steps back to test it. Example: with [A, B, C] where A and B match, A is
	        /// removed at 0, i returns to 0, B is removed at 0, and C is then checked at 0 and
	        /// kept.
	        /// </summary>
	        private void DeregisterButtonsForFilter(Func<ButtonReference, Boolean> filter)
	            {
	            for (Int32 i = 0; i < _ButtonRefs.Count; ++i)
	                {
	                ButtonReference buttonRef = _ButtonRefs[i];
	                if (filter(buttonRef))
	                    {
	                    // Detaches the role's handler from the control, so a removed entry leaves
	                    // no click subscription behind.
	                    CommandBarButton_ClickEventHandler eventHandler = _EventHandlerLookup[buttonRef.RefType];
		                if (eventHandler != null)
		                    {
		                    buttonRef.Control.ClickEvent -= eventHandler;
		                    }

	                    _ButtonRefs.RemoveAt(i);
	                    --i;
	                    }
	                }
	            }

	        private void DeregisterMenusForFilter(Func<PopupReference, Boolean> filter)
	            {
	            // Same in-place removal as for buttons; popups have no handler to detach.
	            for (Int32 i = 0; i < _PopupRefs.Count; ++i)
	                {
	                PopupReference popupRef = _PopupRefs[i];
	                if (filter(popupRef))
	                    {
	                    _PopupRefs.RemoveAt(i);
	                    --i;
	                    }
	                }
	            }

	        #endregion

	        #endregion
        }

	    #endregion

	    #endregion

	    #region Constants

	    /// <summary>
	    /// Name used to fetch the main menu bar from each explorer's CommandBars.
	    /// </summary>
	    private const string OUTLOOK_MENU_KEY = "Menu Bar";
		/// <summary>
		/// Used both as the caption of the new top-level menu and as the toolbar name.
		/// </summary>
		private const string OUTLOOK_TOOLBAR_NAME = "DocMax";

		/// <summary>
		/// FaceId values for classic buttons; AddButton applies one only when it is positive.
		/// </summary>
		private const int IMAGE_ID_REFRESH = 1977;                 // Refresh
		private const int IMAGE_ID_DOCUMENT_BLANK = 2520;          // Rough paper page
		private const int IMAGE_ID_DOCUMENT_EDIT = 3273;           // Paper with pen editing it
		private const int IMAGE_ID_DOCUMENT_PROFILE = 2299;        // Company names
		private const int IMAGE_ID_ATTACHMENT = 1079;              // Attachment clip
		private const int IMAGE_ID_EMAIL = 1981;                   // Envelope (with arrow facing left)
		private const int IMAGE_ID_EMAIL_AND_ATTACHMENT = 2188;    // Envelope (with arrow facing left) and attachment clip
		private const int IMAGE_ID_GEARS = 2144;                   // Gears
		private const int IMAGE_ID_TOOLS = 548;                    // Spanner cutting a nut

		#endregion

		#region Private fields

		/// <summary>
		/// Guards the one-time global setup in Initialize_Classic; the per-explorer steps still run
		/// for every explorer.
		/// </summary>
		private Boolean _Initialized;

		#region Private Office 2007 Controls

		/// <summary>
		/// The add-in's menu popup and toolbar for each explorer. ApplicationCommandBars_OnUpdate
		/// reads the toolbar from here, and DisposeClassicUIControls removes the explorer's
		/// entries.
		/// </summary>
		private Dictionary<Explorer, CommandBar> _DocMaxToolBarCollection = new Dictionary<Explorer, CommandBar>();
		private Dictionary<Explorer, CommandBarPopup> _DocMaxMenuCollection = new Dictionary<Explorer, CommandBarPopup>();

		/// <summary>
		/// Last seen toolbar placement, updated on each command-bar update and written to settings
		/// when an explorer closes. These initial values are what get saved if no update ever
		/// arrived.
		/// </summary>
		private MsoBarPosition _DocMaxToolBarPosition = MsoBarPosition.msoBarTop; 
		private Int32 _DocMaxToolBarLeft;
        private Int32 _DocMaxToolBarTop;
        private Int32 _DocMaxToolBarRowIndex = 2;        
        private Boolean _DocMaxToolBarVisible = true;

        /// <summary>
        /// Created by the first Initialize_Classic call; the classic helpers below all read it, so
        /// they cannot run before one explorer has been set up.
        /// </summary>
        private ControlReferenceManager _ControlManager;

		/// <summary>
		/// Set only while CreateClassicUI builds one explorer, so the drive-list handler adds
		/// buttons for that explorer alone instead of rebuilding every window.
		/// </summary>
		private Explorer _ExplorerCurrentlyInitializing;

		#endregion

		/// <summary>
		/// Classic drive and profile lists aligned with button positions. Slot 0 is a null
		/// placeholder. The drive button at Index k maps to DriveListItems[k], and the profile
		/// button at Index k maps to ProfileListItems[k - 1]. The selected indices refer to these
		/// lists.
		/// </summary>
		private List<BCMaxDrive> _DriveListItems;
		private List<DocumentProfile> _ProfileListItems;
		private Int32 _SelectedDriveIndex;
		private Int32 _SelectedProfileIndex;

		/// <summary>
		/// Text typed into the ribbon login edit boxes, held until LoginButtonClick passes it to
		/// the connector.
		/// </summary>
		private String _LoginUser;
		private String _Password;

	    #endregion

        #region Private Properties

		/// <summary>
		/// Never returns an empty list: when the list is empty it first adds null, so after Clear
		/// the next Add lands at index 1. Example: Clear, then Add(A) and Add(B), gives [null, A,
		/// B], matching drive buttons inserted at positions 1 and 2.
		/// </summary>
		private List<BCMaxDrive> DriveListItems
	        {
            get
                {
                if (_DriveListItems == null)
                    {
                    _DriveListItems = new List<BCMaxDrive>();
                    }
                if (_DriveListItems.Count == 0)
                    {
                    _DriveListItems.Add(null);
                    }
                return _DriveListItems;
                }
	        }

		/// <summary>
		/// Same placeholder rule; slot 0 stands for "(No Profile)", the first button in the profile
		/// menu.
		/// </summary>
		private List<DocumentProfile> ProfileListItems
	        {
            get
                {
                if (_ProfileListItems == null)
                    {
                    _ProfileListItems = new List<DocumentProfile>();
                    }
				if (_ProfileListItems.Count == 0)
					{
					_ProfileListItems.Add(null);
					}
                return _ProfileListItems;
                }
	        }

		private Int32 SelectedDriveIndex
			{
			get
				{
				return _SelectedDriveIndex;
				}
			set
				{
				// Acts only on a change. This also stops the echo when the globals report back the
				// drive that was just chosen.
				if (_SelectedDriveIndex != value)
					{
					_SelectedDriveIndex = value;
					// Marks the pressed drive in every explorer's drive menu by position. The
					// Refresh button at the end is visited too and is set up unless its position
					// equals value.
					foreach (CommandBarPopup bcMaxDriveMenu in _ControlManager.Popups_DriveMenu)
						{
						foreach (CommandBarButton driveButton in bcMaxDriveMenu.Controls)
							{
							MsoButtonState state = MsoButtonState.msoButtonUp;
							if (driveButton.Index == value)
								{
								state = MsoButtonState.msoButtonDown;
								}
							driveButton.State = state;
							}
						}

					// The globals are told only when the chosen entry differs both by reference
					// and by ManagerReference; index 0 passes a null reference. If that raises
					// CurrentBCMaxDriveUpdated, UpdateSelectedDrive finds _SelectedDriveIndex
					// already equal and stops.
					BCMaxDrive selectedDriveListItem = DriveListItems[value];
					BCMaxDrive driveToSet = DocMaxOutlookGlobals.Instance.CurrentBCMaxDrive;
					if (!Object.ReferenceEquals(selectedDriveListItem, driveToSet)
					    && selectedDriveListItem?.ManagerReference != driveToSet?.ManagerReference)
						{
						SetCurrentBCMaxDriveByManagerReference(selectedDriveListItem?.ManagerReference);
						}

					// Captions and enabled states depend on the drive, so every explorer's
					// controls are recomputed.
					UpdateControlsStatuses();
					}
				}
			}

	    /// <summary>
	    /// Maps a drive object to its list position by ManagerReference, so a different object for
	    /// the same drive still selects the right button; null selects the placeholder at 0.
	    /// </summary>
	    private BCMaxDrive SelectedDrive
	        {
            get
                {
                return DriveListItems[SelectedDriveIndex];
                }
            set
                {
                Int32 index = 0;
                if (value != null)
                    {
                    index = DriveListItems.FindIndex(d => d != null && d.ManagerReference == value.ManagerReference);
                    }
                SelectedDriveIndex = index;
                }
	        }

		private Int32 SelectedProfileIndex
	        {
            get
                {
                return _SelectedProfileIndex;
                }
				set
				{
				if (_SelectedProfileIndex != value)
					{
					// A negative value, as SelectedProfile produces when nothing matches, becomes
					// the placeholder 0. The clamp runs after the change check, so -1 while
					// already at 0 is ignored.
					if (value < 0)
						{
						value = 0;
						}
					_SelectedProfileIndex = value;
					foreach (CommandBarPopup profileMenu in _ControlManager.Popups_ProfileMenu)
						{
						foreach (CommandBarButton profileButton in profileMenu.Controls)
							{
							MsoButtonState state = MsoButtonState.msoButtonUp;
							// Profile buttons are offset by one because "(No Profile)" sits at
							// Index 1 for list slot 0. Example: value 2 presses the button at
							// Index 3, the second real profile in name order.
							if (profileButton.Index == value + 1)
								{
								state = MsoButtonState.msoButtonDown;
								}
							profileButton.State = state;
							}
						}

					// Id 0 stands for no profile on both sides, so a null list entry and a null
					// current profile compare equal and nothing is pushed to the globals.
					DocumentProfile selectedProfileListItem = ProfileListItems[value];
					DocumentProfile profileToSet = DocMaxOutlookGlobals.Instance.CurrentDocumentProfile;
					if (!Object.ReferenceEquals(selectedProfileListItem, profileToSet)
                        && (selectedProfileListItem?.Id ?? 0) != (profileToSet?.Id ?? 0))
						{
						SetCurrentDocumentProfileById(selectedProfileListItem?.Id ?? 0);
						}

					UpdateControlsStatuses();
                    }
	            }
	        }

	    private DocumentProfile SelectedProfile
	        {
            get
                {
                return ProfileListItems[SelectedProfileIndex];
                }
            set
                {
                Int32 index = 0;
                if (value != null)
                    {
                    // Looks the profile up by Id; an unknown profile gives -1 from FindIndex,
                    // which the index setter turns into 0.
                    index = ProfileListItems.FindIndex(d => d != null && d.Id == value.Id);
                    }
                SelectedProfileIndex = index;
                }
	        }

	    #endregion

        #region Private Methods

		#region Ribbon UI Code

		/// <summary>
		/// Builds the add-in menu and toolbar for one explorer, and the order matters. The explorer
		/// is registered first so AddButton accepts its controls. Popups must exist before their
		/// Refresh buttons are added into them. The drive refresh runs last, while
		/// _ExplorerCurrentlyInitializing limits the rebuild to this explorer. A failure is logged,
		/// and the explorer keeps whatever controls were already made.
		/// </summary>
		private void CreateClassicUI(NetOffice.OutlookApi.Explorer explorer)
        {
            _ExplorerCurrentlyInitializing = explorer;
            Initialize_Classic(explorer);

            Properties.Settings settings = Properties.Settings.Default;

			// Indexing CommandBars by this name gets the explorer's main menu bar.
			CommandBar commandBar = explorer.CommandBars[OUTLOOK_MENU_KEY];

            try
				{
				CommandBarPopup popupMenuAdd = commandBar.Controls.OfType<CommandBarPopup>().FirstOrDefault(c => c.accName == "Help"); // Add to end but before Help
				// With no Help popup the position is Count + 1, after the last control; otherwise
				// the new popup takes Help's position and Help moves right. Example: six controls
				// with Help at 6 inserts the new popup at 6.
				Int32 addPopupMenuIndex = (popupMenuAdd == null) ? commandBar.Controls.Count + 1 : popupMenuAdd.Index; 
				// The last Add argument makes the control temporary, so Office does not keep it
				// between sessions and it is rebuilt for each explorer.
				CommandBarPopup newPopup = (CommandBarPopup)commandBar.Controls.Add(MsoControlType.msoControlPopup, null, null, addPopupMenuIndex, true);
				_DocMaxMenuCollection.Add(explorer, newPopup);
				newPopup.Caption = OUTLOOK_TOOLBAR_NAME;

				// The toolbar takes its saved position from settings and is created as a temporary
				// bar that is not a menu bar.
				CommandBar toolBar = explorer.CommandBars.Add(OUTLOOK_TOOLBAR_NAME, settings.ClassicToolBarPosition, false, true);
				_DocMaxToolBarCollection.Add(explorer, toolBar);
				toolBar.Left = settings.ClassicToolBarLeft;
				toolBar.Top = settings.ClassicToolBarTop;
				// A negative saved row index is skipped, leaving Office's own row placement.
				if (settings.ClassicToolBarRowIndex >= 0)
					{
					toolBar.RowIndex = settings.ClassicToolBarRowIndex;
					}
				toolBar.Visible = settings.ClassicToolBarVisible;

                // Most controls are added twice, once into the menu popup and once into the
                // toolbar, and each copy is registered as a separate entry with its own attached
                // handler.
                List<CommandBarControls> controlsCollections = new List<CommandBarControls>
                {
                    newPopup.Controls, toolBar.Controls
				};
                
				// No drives found
                AddLabels(explorer, controlsCollections, ButtonReferenceType.NoDrivesFoundLabel, "Initialising drives...");
				AddButtons(explorer, controlsCollections, ButtonReferenceType.RetryDrivesAndProfilesButton, "Retry", imageId: IMAGE_ID_REFRESH);

				// Drive controls
                AddSubMenu(explorer, controlsCollections, PopupReferenceType.DriveMenu, "Drive");

				// Profile only label
                AddLabels(explorer, new List<CommandBarControls> { toolBar.Controls }, ButtonReferenceType.ProfileLabel, "Profile:");

				// Profile controls
                AddSubMenu(explorer, controlsCollections, PopupReferenceType.ProfileMenu, "Profile");
                                
                // Hierarchal add these later
                AddButtons(explorer, _ControlManager.GetPopupControlCollections(PopupReferenceType.DriveMenu, explorer), ButtonReferenceType.DrivesRefreshButton, "Refresh", index: 1, imageId: IMAGE_ID_REFRESH, beginGroup: true);
                // Refresh buttons go at position 1 inside each popup. Drive and profile buttons
                // added later are inserted in front of them, so Refresh stays last with a group
                // separator above it.
                AddButtons(explorer, _ControlManager.GetPopupControlCollections(PopupReferenceType.ProfileMenu, explorer), ButtonReferenceType.ProfilesRefreshButton, "Refresh", index: 1, imageId: IMAGE_ID_REFRESH, beginGroup: true);

				// Add control
			    AddButtons(explorer, controlsCollections, ButtonReferenceType.AddWithProfileButton, GetAddWithProfileButtonLabel(), imageId: IMAGE_ID_DOCUMENT_PROFILE, beginGroup: true);
			    // The Add buttons get captions now; UpdateControlsStatuses later rewrites the
			    // with-profile caption as the profile changes.
			    AddButtons(explorer, controlsCollections, ButtonReferenceType.AddWithDetailsButton, GetAddWithDetailsButtonLabel(), imageId: IMAGE_ID_DOCUMENT_EDIT);

                // Email add control
                AddButtons(explorer, controlsCollections, ButtonReferenceType.OptionAddEmailButton, "Add Email", imageId: IMAGE_ID_EMAIL, beginGroup: true);
                AddButtons(explorer, controlsCollections, ButtonReferenceType.OptionIncludeAttachmentsButton, "Include Attachments", imageId: IMAGE_ID_ATTACHMENT);
                AddButtons(explorer, controlsCollections, ButtonReferenceType.OptionAddAttachmentsButton, "Add Attachments", imageId: IMAGE_ID_EMAIL_AND_ATTACHMENT);

			    // Settings buttons
                AddButtons(explorer, controlsCollections, ButtonReferenceType.SettingsButton, "Settings", imageId: IMAGE_ID_GEARS, beginGroup: true);

				// Initialise values
				try
					{
					// Refreshing drives here fills this explorer's drive menu; a failure is logged
					// without undoing the controls already built.
					RefreshBCMaxDrives_Classic();
					}
				catch (Exception ex)
					{
					ExceptionHandler.HandleException(ex, "Drive refresh failed after add-in classic interface intialised.");
					}
					
				}
				catch (Exception ex)
				{
					// An outer failure ends setup for this explorer. The finally still clears
					// _ExplorerCurrentlyInitializing, so later drive-list updates rebuild every
					// explorer.
					ExceptionHandler.HandleException(ex, "Exception while initialising Office 2007 command bars.");
					return;
				}
			finally
			    {
		        _ExplorerCurrentlyInitializing = null;
                }
		}

		/// <summary> This method is called either at the end of Outlook 2007 intialisation or when a new explorer is created.
		/// Either way it is being called in the context of the main Outlook thread. 
		/// </summary>
		/// <param name="explorer">The explorer we are initialising for.</param>
		private void Initialize_Classic(Explorer explorer)
        {
		    // Global subscriptions and the handler table are set up for the first explorer only.
		    // Repeating them would add duplicate event handlers and make
		    // RegisterButtonEventHandler throw on the repeated roles.
		    if (!_Initialized)
			    {
			    // Hook up events
			    DocMaxOutlookGlobals.Instance.BCMaxDrivesUpdated += DocMaxOutlookGlobals_BCMaxDriveListUpdated_Classic;
			    DocMaxOutlookGlobals.Instance.CurrentBCMaxDriveUpdated += DocMaxOutlookGlobals_CurrentBCMaxDriveUpdated_Classic;
				DocMaxOutlookGlobals.Instance.DocumentProfilesUpdated += DocMaxOutlookGlobals_DocumentProfilesUpdated_Classic;
				DocMaxOutlookGlobals.Instance.CurrentDocumentProfileUpdated += DocMaxOutlookGlobals_CurrentDocumentProfileUpdated_Classic;
			    DocMaxOutlookGlobals.Instance.AddEmailOptionsUpdated += DocMaxOutlookGlobals_AddEmailOptionsUpdated_Classic;

		        _ControlManager = new ControlReferenceManager();

				// Label roles get a null handler so RegisterButton can still look them up while
				// attaching nothing.
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.NoDrivesFoundLabel, null);
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.RetryDrivesAndProfilesButton, RetryDrivesAndProfilesButton_Click);
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.ProfileLabel, null);
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.DriveButton, DriveButton_Click);
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.DrivesRefreshButton, DrivesRefreshButton_Click);
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.ProfileButton, ProfileButton_Click);
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.ProfilesRefreshButton, ProfilesRefreshButton_Click);
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.OptionAddEmailButton, OptionAddEmailButton_Click);
			    _ControlManager.RegisterButtonEventHandler(ButtonReferenceType.OptionIncludeAttachmentsButton, OptionIncludeAttachmentsButton_Click);
			    _ControlManager.RegisterButtonEventHandler(ButtonReferenceType.OptionAddAttachmentsButton, OptionAddAttachmentsButton_Click);
			    _ControlManager.RegisterButtonEventHandler(ButtonReferenceType.AddWithProfileButton, AddWithProfileButton_Click);
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.AddWithDetailsButton, AddWithDetailsButton_Click);
				_ControlManager.RegisterButtonEventHandler(ButtonReferenceType.SettingsButton, SettingsButton_Click);

		        _Initialized = true;
		        }

		    // The lambda captures this explorer, so command-bar updates record the toolbar
		    // geometry of the window that raised them.
		    explorer.CommandBars.OnUpdateEvent += () => ApplicationCommandBars_OnUpdate(explorer);
            // Registration comes last here, but still before CreateClassicUI creates any control
            // for this explorer.
            _ControlManager.RegisterExplorer(explorer);
            }

		private void DisposeClassicUI(Explorer explorer)
        {
            // Drops the explorer's control entries, then saves the most recently observed toolbar
            // placement. With several explorers, the saved values are from whichever toolbar last
            // raised an update.
            DisposeClassicUIControls(explorer);
            
            Properties.Settings settings = Properties.Settings.Default;
            settings.ClassicToolBarPosition = _DocMaxToolBarPosition;
            settings.ClassicToolBarLeft = _DocMaxToolBarLeft;
            settings.ClassicToolBarTop = _DocMaxToolBarTop;
            settings.ClassicToolBarRowIndex = _DocMaxToolBarRowIndex;
            settings.ClassicToolBarVisible = _DocMaxToolBarVisible;
            settings.Save();
        }

        private void DisposeClassicUIControls(Explorer explorer)
        {            
           // Button entries go first, with their handlers detached, then popups, then the
           // registration and the menu and toolbar entries. The Office controls themselves are not
           // deleted by this method.
           _ControlManager.DeregisterButtonsForExplorer(explorer);
           _ControlManager.DeregisterMenusForExplorer(explorer);
           _ControlManager.DeregisterExplorer(explorer);
           
           _DocMaxMenuCollection.Remove(explorer);
           _DocMaxToolBarCollection.Remove(explorer);
        }

        private void AddButtons(Explorer explorer, List<CommandBarControls> controlsCollections, ButtonReferenceType controlRefType, string caption, Int32? index = null, int imageId = 0, bool beginGroup = false)
        {
            // The index is boxed to object: a null Before argument appends at the end, and a
            // number inserts at that 1-based position.
            object insertIndex = index.HasValue ? index.Value : (object)null;

            for (Int32 i = 0; i < controlsCollections.Count; i++)
                {
                AddButton(explorer, controlsCollections[i], controlRefType, caption, insertIndex, imageId, beginGroup);
                }
        }

        /// <summary>
        /// Labels are registered buttons made caption-only and disabled, so they show text without
        /// acting while UpdateControlsStatuses can still change their captions and visibility.
        /// </summary>
        private void AddLabels(Explorer explorer, List<CommandBarControls> controlsCollections, ButtonReferenceType controlRefType, String caption)
        {
            for (Int32 i = 0; i < controlsCollections.Count; i++)
                {
                CommandBarButton label = AddButton(explorer, controlsCollections[i], controlRefType, caption);
                label.Enabled = false;
                label.Style = MsoButtonStyle.msoButtonCaption;
                }
        }

		private CommandBarButton AddButton(Explorer explorer, CommandBarControls controlsCollection, ButtonReferenceType controlRefType, string caption, object insertIndex = null, int imageId = 0, bool beginGroup = false)
		    {
			// Each button is created as a temporary control, then registered, which attaches its
			// role's click handler.
			CommandBarButton newButton = (CommandBarButton)controlsCollection.Add(MsoControlType.msoControlButton, null, null, insertIndex, true);
			newButton.Caption = caption;
		    newButton.BeginGroup = beginGroup;
			newButton.Style = MsoButtonStyle.msoButtonAutomatic;
			if (imageId > 0)
				{
				newButton.FaceId = imageId;
				}

		    _ControlManager.RegisterButton(explorer, controlRefType, newButton);

		    return newButton;
		    }

        /// <summary>
        /// Appends one popup per collection and registers it, so later lookups by role and explorer
        /// find where drive or profile buttons go.
        /// </summary>
        private void AddSubMenu(Explorer explorer, List<CommandBarControls> controlsCollections, PopupReferenceType popupRefType, string caption)
	        {
            for (Int32 i = 0; i < controlsCollections.Count; i++)
                {
                CommandBarControls controlsCollection = controlsCollections[i];
                CommandBarPopup popup = (CommandBarPopup)controlsCollection.Add(MsoControlType.msoControlPopup, null, null, null, true);
                popup.Caption = caption;
    
                _ControlManager.RegisterMenu(explorer, popupRefType, popup);
                }
	        }


		/// <summary>
		/// Deletes every control except those of the kept role from each collection. Office
		/// collections are 1-based, hence index + 1. The index advances only past kept controls,
		/// because a delete shifts the rest down. Example: [Alpha, Beta, Refresh] with Refresh kept
		/// deletes Alpha and Beta at position 1, then skips Refresh and stops.
		/// </summary>
		private void ClearControlCollections(List<CommandBarControls> controlsCollections, ButtonReferenceType buttonRefType)
		    {
            foreach (CommandBarControls controlsCollection in controlsCollections)
                {
                Int32 index = 0;
                while (controlsCollection.Count > index)
                    {
                    // The cast and the lookup require every control in these popups to be a
                    // CommandBarButton registered exactly once.
                    CommandBarButton button = (CommandBarButton)controlsCollection[index + 1];

                    if (_ControlManager.GetButtonReferenceType(button) != buttonRefType)
                        {
                        button.Delete(false);
                        }
                    else
                        {
                        ++index;
                        }
                    }
                }
		    }

        #region Actions

        /// <summary>
        /// Refreshes drives through the globals and always recomputes the classic controls, even
        /// when the refresh throws; the exception still reaches the caller.
        /// </summary>
        private void RefreshBCMaxDrives_Classic()
            {
            try
                {
                DocMaxOutlookGlobals.Instance.RefreshBCMaxDrives();
                }
            finally
                {
                UpdateControlsStatuses();
                }
            }

        #endregion

        #region Update

        private void UpdateSelectedDrive()
	        {
		    // Pulls the globals' current drive into the classic selection, then recomputes
		    // statuses even if the selection did not change.
		    SelectedDrive = DocMaxOutlookGlobals.Instance.CurrentBCMaxDrive;
	        UpdateControlsStatuses();
	        }

        private void UpdateSelectedProfile()
	        {
		    // Same as UpdateSelectedDrive, but for the current document profile.
		    SelectedProfile = DocMaxOutlookGlobals.Instance.CurrentDocumentProfile;
	        UpdateControlsStatuses();
	        }

        private void UpdateControlsStatuses()
	        {
			// Recomputes every classic control in every explorer from the globals: the error label
			// and Retry button, drive and profile menus and their captions, option button states
			// and enabled flags, and the Add buttons, whose enabled state depends on the owning
			// explorer's selection.
			string errorMessage = GetDriveOrProfileErrorMessage();
            foreach (CommandBarButton label in _ControlManager.Labels_NoDrivesFound)
	            {
	            label.Caption = errorMessage;
				// With no error the message is empty; GetErrorVisible decides visibility on its
				// own.
				label.Visible = GetErrorVisible();
	            }

	        foreach (CommandBarButton button in _ControlManager.Buttons_RetryDrivesAndProfiles)
		        {
				button.Visible = GetErrorVisible();
		        }

            String driveLabel = GetMenuBCMaxDriveLabel();
			foreach (CommandBarPopup menu in _ControlManager.Popups_DriveMenu)
				{
				menu.Visible = GetMenuBCMaxDrivesVisible();
				menu.Caption = driveLabel;
				}

		    String profileLabel = GetMenuDocumentProfileLabel();
			foreach (CommandBarButton label in _ControlManager.Labels_Profile)
				{
				label.Visible = GetProfileVisible();
				}
		    foreach (CommandBarPopup menu in _ControlManager.Popups_ProfileMenu)
			    {
			    menu.Visible = GetProfileVisible();
			    menu.Caption = profileLabel;
			    }

			foreach (CommandBarButton button in _ControlManager.Buttons_OptionAddEmail)
			    {
			    // Reassigning Caption after State, as in the loops below, reapplies the text the
			    // button already holds.
			    button.State = ConvertToButtonState(GetOptionAddEmailValue());
			    button.Caption = button.Caption;
			    }

			foreach (CommandBarButton button in _ControlManager.Buttons_OptionIncludeAttachments)
                {
                button.State = ConvertToButtonState(GetOptionIncludeAttachmentsValue());
                button.Enabled = GetOptionIncludeAttachmentsEnabled();
                button.Caption = button.Caption;    // Setting enabled resets the caption
                }

            foreach (CommandBarButton button in _ControlManager.Buttons_OptionAddAttachments)
                {
                button.State = ConvertToButtonState(GetOptionAddAttachmentsValue());
                button.Caption = button.Caption;    // Setting enabled resets the caption
                }
            
            foreach (CommandBarButton button in _ControlManager.Buttons_AddWithProfile)
                {
                // Each Add button checks its own explorer's selection. The wrapper is built
                // lazily, only when the add-in-wide conditions already allow adding.
                button.Enabled = GetExplorerAddWithProfileButtonEnabled(() => GetExplorerWrapperForControl(button));
				button.Caption = GetAddWithProfileButtonLabel();
                }
            
            foreach (CommandBarButton button in _ControlManager.Buttons_AddWithDetails)
                {
                button.Enabled = GetExplorerAddWithDetailsButtonEnabled(() => GetExplorerWrapperForControl(button));
                }
			}

		private MsoButtonState ConvertToButtonState(bool value)
			{
			if (value)
				{
				return MsoButtonState.msoButtonDown;
				}
			return MsoButtonState.msoButtonUp;
			}

	    #endregion

	    private ExplorerWrapper GetExplorerWrapperForControl(CommandBarButton button)
		    {
		    // Wraps the explorer that owns a classic button; the callers dispose the wrapper.
		    return new ExplorerWrapper(_ControlManager.GetExplorerForControl(button));
		    }

	    #region Outlook 2007 Events

	    /// <summary>
	    /// Runs for any command-bar change in the explorer; only explorers with an add-in toolbar
	    /// in the table update the remembered geometry.
	    /// </summary>
	    private void ApplicationCommandBars_OnUpdate(Explorer explorer)
        {
				CommandBar toolbar;
	            if (_DocMaxToolBarCollection.TryGetValue(explorer, out toolbar))
	                {
	                _DocMaxToolBarPosition = toolbar.Position;
	                _DocMaxToolBarLeft = toolbar.Left;
	                _DocMaxToolBarTop = toolbar.Top;
	                _DocMaxToolBarRowIndex = toolbar.RowIndex;
	                _DocMaxToolBarVisible = toolbar.Visible;
	                }
        }

		/// <summary>
		/// Classic entry point for adding the selected mails. It resolves the clicked button's
		/// explorer, delegates to the static overload and disposes the wrapper afterwards;
		/// unexpected errors are logged and reported in a message box.
		/// </summary>
		private void AddCurrentlySelectedMailItemsFromExplorer(CommandBarButton button, Boolean additionalDetailsRequired, EmailAttachmentOptions attachmentOptions)
		    {
			try
				{
				using (ExplorerWrapper explorerWrapper = GetExplorerWrapperForControl(button))
					{
					AddCurrentlySelectedMailItemsFromExplorer(explorerWrapper, additionalDetailsRequired, attachmentOptions);
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception adding selected mail items from explorer.");
				MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		#endregion

        #region DocMaxOutlookGlobals Events

        /// <summary>
        /// Rebuilds drive buttons when the globals' drive list changes; with no drive popups
        /// registered, it only recomputes statuses. Drives are sorted by lower-cased DisplayText
        /// and inserted at positions 1, 2 and so on, each also added to DriveListItems, so a
        /// button's Index and its list slot stay equal.
        /// </summary>
        private void DocMaxOutlookGlobals_BCMaxDriveListUpdated_Classic(Object sender, EventArgs e)
	        {
            if (_ControlManager.Popups_DriveMenu.Count > 0)
                {
				// If _ExplorerCurrentlyInitializing is not null then this method has been called in the context of CreateClassicUI and _ControlManager will not have all
				// the explorers registered - in this case we add the controls for only that explorer
				// if it is null then this method has been called at global driver list update time and we need to add in the controls for all explorers
				if (_ExplorerCurrentlyInitializing == null)    
					{
					// Full rebuild: every drive button except Refresh is deleted in every
					// explorer, the entries are dropped and the list is reset, so it restarts with
					// the null placeholder.
					ClearControlCollections(_ControlManager.GetDriveListControlCollections(null), ButtonReferenceType.DrivesRefreshButton);
					_ControlManager.DeregisterButtonsForReferenceType(ButtonReferenceType.DriveButton);
					DriveListItems.Clear();
					}

                foreach (Explorer explorer in _ControlManager.Explorers)
                    {
					if (_ExplorerCurrentlyInitializing == null ||_ExplorerCurrentlyInitializing == explorer)     // Initializing controls in the process of new explorer being opened
						{
						List<BCMaxDrive> driveList = DocMaxOutlookGlobals.Instance.BCMaxDrives.OrderBy(drive => drive.DisplayText.ToLowerInvariant()).ToList();
						List<CommandBarControls> controlCollections = _ControlManager.GetDriveListControlCollections(explorer);
						for (Int32 i = 0; i < driveList.Count; i++)
							{
							BCMaxDrive drive = driveList[i];
							// Inserting at i + 1 keeps name order and leaves Refresh after the
							// drives. Example: drives "beta" and "Alpha" become Alpha at 1 and
							// beta at 2, with DriveListItems [null, Alpha, beta].
							AddButtons(explorer, controlCollections, ButtonReferenceType.DriveButton, drive.DisplayText, (i + 1));
							DriveListItems.Add(drive);
							}

						}
                    }

                // Reapplies the globals' current drive to the classic selection and recomputes
                // statuses.
                UpdateSelectedDrive();
                } 
            else
                {
                UpdateControlsStatuses();
                }
	        }

        private void DocMaxOutlookGlobals_CurrentBCMaxDriveUpdated_Classic(Object sender, EventArgs e)
	        {
            try
                {
                // Exceptions are logged rather than thrown back into the globals' event raise.
                UpdateSelectedDrive();
                }
			catch (Exception ex)
                {
		     	ExceptionHandler.HandleException(ex);   
                }
	        }

        private void DocMaxOutlookGlobals_DocumentProfilesUpdated_Classic(Object sender, EventArgs e)
			{
			// Profiles are always rebuilt in every explorer: "(No Profile)" at position 1 and
			// profiles by lower-cased name from position 2, so button Index k matches
			// ProfileListItems[k - 1].
			if (_ControlManager.Popups_ProfileMenu.Count > 0)
				{
				ClearControlCollections(_ControlManager.GetProfileListControlCollections(null), ButtonReferenceType.ProfilesRefreshButton);
				_ControlManager.DeregisterButtonsForReferenceType(ButtonReferenceType.ProfileButton);
				ProfileListItems.Clear();

				// Add profiles
				foreach (Explorer explorer in _ControlManager.Explorers)
					{
					// Example: profiles "Tax" and "legal" give (No Profile) at 1, legal at 2 and
					// Tax at 3, with ProfileListItems [null, legal, Tax].
					List<DocumentProfile> profileList = DocMaxOutlookGlobals.Instance.DocumentProfiles.OrderBy(Profile => Profile.DisplayName.ToLowerInvariant()).ToList();
					List<CommandBarControls> controlCollections = _ControlManager.GetProfileListControlCollections(explorer);
					
					// First add no profile
					AddButtons(explorer, controlCollections, ButtonReferenceType.ProfileButton, "(No Profile)", 1);

					// Add other profiles
					for (Int32 i = 0; i < profileList.Count; i++)
						{
						DocumentProfile profile = profileList[i];
						AddButtons(explorer, controlCollections, ButtonReferenceType.ProfileButton, profile.DisplayName, (i + 2));
						ProfileListItems.Add(profile);
						}
					}
				UpdateSelectedProfile();
				}
			else
				{
				UpdateControlsStatuses();
				}
			}

        private void DocMaxOutlookGlobals_CurrentDocumentProfileUpdated_Classic(Object sender, EventArgs e)
	        {
			UpdateSelectedProfile();
	        }

		private void DocMaxOutlookGlobals_AddEmailOptionsUpdated_Classic(Object sender, EventArgs e)
		    {
		    UpdateControlsStatuses();
		    }

		#endregion

		#region Office 2007 Control event handlers

		private void DriveButton_Click(CommandBarButton button, ref bool cancelDefault)
	        {
	        // A drive button's position equals its slot in DriveListItems, so its Index selects
	        // the drive directly.
	        SelectedDriveIndex = button.Index;
	        }

		private void ProfileButton_Click(CommandBarButton button, ref bool cancelDefault)
			{
			// The minus one undoes the "(No Profile)" offset: Index 1 gives 0, the placeholder.
			SelectedProfileIndex = button.Index - 1;
			}

		private void RetryDrivesAndProfilesButton_Click(CommandBarButton button, ref bool CancelDefault)
			{
			// Retries with the classic drive refresh, which recomputes the classic controls
			// instead of showing result dialogs.
			RetryDrivesAndProfiles(RefreshBCMaxDrives_Classic);
			}
			
		private void DrivesRefreshButton_Click(CommandBarButton button, ref bool CancelDefault)
	        {
			try
				{
				RefreshBCMaxDrives_Classic();
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex);
				MessageBox.Show("Error refreshing. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
		        }
	        }

		private void ProfilesRefreshButton_Click(CommandBarButton button, ref bool CancelDefault)
			{
			try
				{
				RefreshDocumentProfiles();
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex);
				}
			}

	    private void OptionAddEmailButton_Click(CommandBarButton button, ref bool CancelDefault)
		    {
			try
				{
				// Only the globals are changed here; the button states are recomputed by the
				// AddEmailOptionsUpdated handler.
				DocMaxOutlookGlobals.Instance.ToggleAttachmentOptionValue(EmailAttachmentOptions.AddEmail);
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex);
				}
			}

	    private void OptionIncludeAttachmentsButton_Click(CommandBarButton button, ref bool CancelDefault)
		    {
			try
				{
				DocMaxOutlookGlobals.Instance.ToggleAttachmentOptionValue(EmailAttachmentOptions.IncludeAttachmentsWithEmail);
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex);
				}
			}

		private void OptionAddAttachmentsButton_Click(CommandBarButton button, ref bool CancelDefault)
		    {
			try
				{
				DocMaxOutlookGlobals.Instance.ToggleAttachmentOptionValue(EmailAttachmentOptions.AddAttachments);
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex);
				}
			}

		private void AddWithProfileButton_Click(CommandBarButton button, ref bool CancelDefault)
	        {
	        // Uses the attachment options current at click time; false asks for no additional
	        // details, and the with-details handler below passes true.
	        AddCurrentlySelectedMailItemsFromExplorer(button, false, DocMaxOutlookGlobals.Instance.AttachmentOptions);
	        }

		private void AddWithDetailsButton_Click(CommandBarButton button, ref bool CancelDefault)
	        {
	        AddCurrentlySelectedMailItemsFromExplorer(button, true, DocMaxOutlookGlobals.Instance.AttachmentOptions);
	        }

        private void SettingsButton_Click(CommandBarButton button, ref bool CancelDefault)
	        {
	        ShowSettingsDialog();
	        }

		#endregion

		#endregion

		#endregion

		#endregion

		#region Private fields

		/// <summary>
		/// Send choice per conversation index. It is written when a mail is sent and removed when
		/// that mail's copy appears in Sent Items.
		/// </summary>
		private Dictionary<String, SendEmailAddOption> _SendMailOptionLookup = new Dictionary<String, SendEmailAddOption>();

		/// <summary>
		/// Set only at the end of a successful InitializeAddin, so a run that throws is retried by
		/// the next caller.
		/// </summary>
		private Boolean _AddinInitialized;
		private ExplorersWrapper _Explorers;
		/// <summary>
		/// Items of the Sent Items folder, kept so the item-add subscription can be removed and the
		/// wrapper disposed at shutdown.
		/// </summary>
		private Items _SentFolderItems;
		private InspectorsWrapper _Inspectors;

		/// <summary>
		/// Ids of ribbon controls refreshed through InvalidateControl; they must match the id
		/// attributes in the ribbon XML resources.
		/// </summary>
		private const string buttonAdd = "buttonAdd";
		private const string buttonAddWithDetails = "buttonAddWithDetails";
		private const string toggleButtonInspectorDoNotAdd = "toggleButtonDoNotAdd";
		private const string toggleButtonInspectorAdd = "toggleButtonAdd";
		private const string toggleButtonInspectorAddWithDetails = "toggleButtonAddWithDetails";
		private const string toggleButtonInlineResponseDoNotAdd = "toggleButtonInlineResponseDoNotAdd";
		private const string toggleButtonInlineResponseAdd = "toggleButtonInlineResponseAdd";
		private const string toggleButtonInlineResponseAddWithDetails = "toggleButtonInlineResponseAddWithDetails";
		private const string checkBoxOptionAddEmail = "OptionAddEmail";
		private const string checkBoxOptionIncludeAttachments = "OptionIncludeAttachments";
		private const string checkBoxOptionAddAttachments = "OptionAddAttachments";
		private const string checkBoxOptionAddEmailTabMessage = "OptionAddEmailTabMessage";
		private const string checkBoxOptionIncludeAttachmentsTabMessage = "OptionIncludeAttachmentsTabMessage";
		private const string checkBoxOptionAddAttachmentsTabMessage = "OptionAddAttachmentsTabMessage";

		/// <summary>
		/// Set by Ribbon_Load; until then every invalidation method does nothing.
		/// </summary>
		private IRibbonUI _Ribbon;

		#endregion

	    #region Constructors

	    public ThisAddIn()
		    {
	        // Setup and teardown are tied to the add-in's startup-complete and begin-shutdown
	        // events.
	        OnStartupComplete += ThisAddIn_Startup;
	        OnBeginShutdown += ThisAddIn_Shutdown;
		    }

	    #endregion

		#region Private properties

	    private Int32 OfficeVersion
		    {
		    get
		        {
				// Read from Application on every access, not cached. Version 12 selects the
				// classic command-bar UI and the older ribbon resources; version 14 selects its
				// own explorer ribbon.
				return EmailDetailUtils.GetOfficeVersion(Application);
                }
		    }

		#endregion
		
		#region Public static methods

		public static void ReleaseComObject(object o, int expectedReferenceCount = 0)
			{
			}

		#endregion
		
		#region Private methods


	    /// <summary>
	    /// Runs from both the startup handler and GetCustomUI, whichever comes first; the flag
	    /// makes later calls return at once. The globals are initialised in their own try, so a
	    /// failure there still lets events, explorers and categories be set up.
	    /// </summary>
	    private void InitializeAddin()
		    {
			// Only initialise once
		    if (_AddinInitialized)
			    {
			    return;
				}

			try
				{
				Log.EventLogWrite(LogLevel.Info, "Starting Outlook Add-in for ZenviNix");

				try
					{
					DocMaxOutlookGlobals.Instance.Initialize();
					// A logged-in user with no drives is recorded as a warning at startup.
					if (DocMaxOutlookGlobals.Instance.BCMaxConnector.IsLoggedIn && DocMaxOutlookGlobals.Instance.BCMaxDrives.Count == 0)
						{
						Log.EventLogWrite(LogLevel.Warning, "ZenviNix Outlook does not have access to any drives");
						}
					}
				catch (Exception ex)
					{
					ExceptionHandler.HandleException(ex, "DocMaxOutlookGlobals initialisation failed.");
					}


				// The version comes from this assembly's file version; Version's parser throws if
				// that text is not a dotted number.
				Version assemblyVersion = new Version(FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).FileVersion);
				Log.EventLogWrite(LogLevel.Info, $"ZenviNix Outlook Add-in Start Up started. Outlook version: {Application.Version}. Add-in version: {assemblyVersion}");
				Application.ItemSendEvent += Application_ItemSend;

				// Items of the default Sent Items folder are watched so a sent mail can be added
				// once its sent copy exists.
				MAPIFolder sentItems = Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
				_SentFolderItems = new Items(sentItems.Items);
				_SentFolderItems.ItemAddEvent += SentFolder_ItemAddEvent;

				_Explorers = new ExplorersWrapper(Application.Explorers);
				_Explorers.NewExplorer += Explorers_NewExplorer;
				_Explorers.ExplorerDeregistering += Explorers_ExplorerDeregistering;
				foreach (ExplorerWrapper explorerWrapper in _Explorers.RegisteredExplorers)
					{
					// Explorers already open get the classic UI only on version 12 and the
					// selection handler in every version; explorers opened later are handled by
					// Explorers_NewExplorer.
					if (OfficeVersion == 12)
						{
						CreateClassicUI(explorerWrapper.Explorer);
						}
					explorerWrapper.SelectionChange += Explorer_SelectionChange;
					}

				_Inspectors = new InspectorsWrapper(Application.Inspectors);
				_Inspectors.NewInspector += Inspectors_NewInspector;

				AddCategories();

				Log.EventLogWrite(LogLevel.Info, "ZenviNix Outlook Add-in Start Up complete");
				
				// Only initialise once succesfully
				_AddinInitialized = true;
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception in start up event handler.");
				}
		    }

		private void AddCategories()
			{
			// Ensures the two categories named by DocumentAdder exist in the session. The
			// namespace wrapper is disposed when the block ends.
			using (NameSpaceWrapper nameSpaceWrapper = new NameSpaceWrapper(Application.Session))
				{
				Categories categories = nameSpaceWrapper.NameSpace.Categories;
				try
					{
					AddCategory(DocumentAdder.AttachmentAddedToDocMaxCategoryName, categories);
					AddCategory(DocumentAdder.EmailAddedToDocMaxCategoryName, categories);				
					}
				finally
					{
					if (categories != null)
						{
						// Release COM object
						ReleaseComObject(categories);
						categories = null;
						}
					}
				}
			}

		private void AddCategory(string categoryName, Categories categories)
			{
			// A null result for the name leads to creating the category in dark teal. Any failure
			// is logged per category, so the other category is still attempted.
			Category category = null;
			try
				{
				// Get the category if it exists
				category = categories[categoryName];

                // If the category does not exist create it
				if (category == null)
					{
					category = categories.Add(categoryName, OlCategoryColor.olCategoryColorDarkTeal);
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception creating category {0}.", categoryName);
				}
			finally
				{
				if (category != null)
					{
					// Release COM object
					ReleaseComObject(category);
					category = null;
					}
				}
			}

	    private void ThisAddIn_Startup(ref Array custom)
		    {
			// Startup only triggers the shared, one-time initialisation.
			InitializeAddin();
			}

		private void ThisAddIn_Shutdown(ref Array custom)
		    {
			  try
			    {
				// Each wrapper is checked for null, since startup may have failed before creating
				// it; any exception is logged and skips the remaining steps.
				Log.WriteTrace("ZenviNix Outlook Add-in Shutdown started");               
					
				if (_Inspectors != null)
					{
					_Inspectors.NewInspector -= Inspectors_NewInspector;

		            _Inspectors.Dispose();
		            _Inspectors = null;
		            }

				// When unsubscribing from an event in an event handler make sure the event is only unsubscribed if it is not null b/c a null pointer excpetion will occur
				// Releasing these objects is done in the order the objects were instantiated
		        Application.ItemSendEvent -= Application_ItemSend;
				if (_SentFolderItems != null)
					{
					_SentFolderItems.ItemAddEvent -= SentFolder_ItemAddEvent;
					_SentFolderItems.Dispose();
					_SentFolderItems = null;
					}

				if (_Explorers != null)
					{
					foreach (ExplorerWrapper explorerWrapper in _Explorers.RegisteredExplorers)
						{
						explorerWrapper.SelectionChange -= Explorer_SelectionChange;
						}

		            _Explorers.Dispose();
		            _Explorers = null;
		            }

				Log.WriteTrace("Deleting unused temp files");
				TempFileManager.DeleteTempFiles();

				// Release Application object
				ReleaseComObject(Application);
				// It is not required to set Application to null, stops double clean up

				Log.WriteTrace("ZenviNix Outlook Add-in Shutdown complete");
				}
			catch (Exception ex)
			    {
                ExceptionHandler.HandleException(ex, "Unknown exception in shutdown event handler.");
                }
			}

		private void Application_ItemSend(COMObject item, ref bool cancel)
		    {
		    // Moves the send choice off the item before it leaves: the option is read, the item's
		    // custom properties are cleared, and the choice is stored by conversation index for
		    // SentFolder_ItemAddEvent to find.
		    MailItemWrapper mailItemWrapper = new MailItemWrapper(new MailItem(item));

			// Store away the selection and clear it
			var sendOption = mailItemWrapper.SendOption;
			if (mailItemWrapper.HasCustomProperty)
				{
				mailItemWrapper.ClearCustomProperties();
				}
			
			// Store the option perssit the add in, will then add the email when the item is added to the sent folder; a send again replaces it
			_SendMailOptionLookup[mailItemWrapper.MailItem.ConversationIndex] = sendOption;
			mailItemWrapper.Dispose();
		    }

		/// <summary>
		/// Runs for each item added to Sent Items. The stored choice is fetched and removed,
		/// defaulting to DoNotAdd, and only Add or AddWithDetails leads to AddEmailToDocMax.
		/// Example: a mail sent with AddWithDetails stores that value; when its copy arrives the
		/// value is removed and the add runs with additional details requested.
		/// </summary>
		private void SentFolder_ItemAddEvent(COMObject Item)
		    {
		    try
		        {
				using (MailItem mailItem = new MailItem(Item))
					{
					using (MailItemWrapper mailItemWrapper = new MailItemWrapper(mailItem))
						{
						var sendOption = GetSendEmailAddOption(mailItem.ConversationIndex);

						if (sendOption == SendEmailAddOption.Add || sendOption == SendEmailAddOption.AddWithDetails)
							{
							// The callback lets DocumentAdder open a mail file by path through the
							// application's session.
							if (!DocumentAdder.AddEmailToDocMax(mailItemWrapper, sendOption == SendEmailAddOption.AddWithDetails, DocMaxOutlookGlobals.Instance.AttachmentOptions, Properties.Settings.Default.AddCategory, path => MailItemWrapper.Open(Application.Session, path)))
								{
								Log.WriteInfo("ItemSend - Error adding to DocMax");
								MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
								}
							}
						}
					}
				}
			catch (Exception ex)
		        {
				ExceptionHandler.HandleException(ex, "Unknown exception in item send event handler.");
				}
		    }

	    private void Inspectors_NewInspector(object sender, InspectorEventArgs e)
		    {
		    try
		        {
				// Only unsent mail items get the default send option, so opening a sent mail
				// leaves its state alone; the toggles are then invalidated so the window shows the
				// choice.
				if (e.InspectorWrapper.IsInspectorForMailItem)
					{
					if (!e.InspectorWrapper.MailItemWrapper.MailItem.Sent)
						{
						e.InspectorWrapper.MailItemWrapper.SetDefaultSendOption();
						InvalidateAddToggleButtons();
						}

					}
		        }
			catch (Exception ex)
		        {
				ExceptionHandler.HandleException(ex, "Unknown exception in new inspector event handler.");
				}
			}

	    private void Explorers_NewExplorer(object sender, ExplorerEventArgs e)
        {
			// Mirrors startup for each new window: classic UI on version 12 and the selection
			// handler in every version.
			if (OfficeVersion == 12)
				{
				CreateClassicUI(e.ExplorerWrapper.Explorer);
				}
			e.ExplorerWrapper.SelectionChange += Explorer_SelectionChange;
		}

		private void Explorers_ExplorerDeregistering(object sender, ExplorerEventArgs e)
		    {
			// The reverse of Explorers_NewExplorer; on version 12, DisposeClassicUI also saves the
			// toolbar placement.
			e.ExplorerWrapper.SelectionChange -= Explorer_SelectionChange;
			if (OfficeVersion == 12)
				{
				DisposeClassicUI(e.ExplorerWrapper.Explorer);
				}
			}

		private void Explorer_SelectionChange(object sender, EventArgs e)
			{
			// Selection decides whether the Add buttons are enabled. The classic controls are
			// recomputed on version 12, and the ribbon's Add and toggle controls are invalidated,
			// which does nothing before Ribbon_Load.
			try
				{
				if (OfficeVersion == 12)
				    {
				    UpdateControlsStatuses();
				    }

				InvalidateAddToggleButtons();
				InvalidateAddButtons();
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception in explorer selection change event handler.");
				}
			}

	    /// <summary>
	    /// Returns the stored choice and removes it, so each conversation index is consumed once; a
	    /// missing key gives DoNotAdd.
	    /// </summary>
	    private SendEmailAddOption GetSendEmailAddOption(string key)
		    {
		    SendEmailAddOption result;
		    if (!_SendMailOptionLookup.TryGetValue(key, out result))
			    {
			    result = SendEmailAddOption.DoNotAdd;
				}
		    _SendMailOptionLookup.Remove(key);

		    return result;
		    }

		/// <summary>
		/// Namespace for the dynamic menu XML; version 12 uses the older customUI schema and every
		/// other version the later one.
		/// </summary>
		private string RibbonSchemaNamespace
			{
			get
				{
				if (OfficeVersion == 12)
					{
					return "http://schemas.microsoft.com/office/2006/01/customui";
					}
				else
					{
					return "http://schemas.microsoft.com/office/2009/07/customui"; // Office 2010
					}
				}
			}

		/// <summary>
		/// Invalidates the whole ribbon, so Office re-queries every callback, including drive
		/// labels and menus.
		/// </summary>
		public void InvalidateDriveLabels()
			{
			if (_Ribbon != null)
				{
				_Ribbon.Invalidate();
				}
			}

	    /// <summary>
	    /// Only the two explorer Add buttons are re-queried; used on selection and option changes.
	    /// </summary>
	    public void InvalidateAddButtons()
		    {
		    if (_Ribbon != null)
			    {
			    _Ribbon.InvalidateControl(buttonAdd);
				_Ribbon.InvalidateControl(buttonAddWithDetails);
				}
		    }

	    /// <summary>
	    /// All six send-choice toggles, for compose windows and inline responses, are re-queried so
	    /// only the stored choice shows as pressed.
	    /// </summary>
	    public void InvalidateAddToggleButtons()
		    {
		    if (_Ribbon != null)
			    {
				_Ribbon.InvalidateControl(toggleButtonInspectorDoNotAdd);
				_Ribbon.InvalidateControl(toggleButtonInspectorAdd);
				_Ribbon.InvalidateControl(toggleButtonInspectorAddWithDetails);
				_Ribbon.InvalidateControl(toggleButtonInlineResponseDoNotAdd);
				_Ribbon.InvalidateControl(toggleButtonInlineResponseAdd);
				_Ribbon.InvalidateControl(toggleButtonInlineResponseAddWithDetails);
			    }
		    }

		/// <summary>
		/// The option check boxes in both places, the explorer and the message tab, are re-queried.
		/// </summary>
		public void InvalidateOptionButtons()
			{
			if (_Ribbon != null)
				{
				_Ribbon.InvalidateControl(checkBoxOptionAddEmail);
                _Ribbon.InvalidateControl(checkBoxOptionIncludeAttachments);
                _Ribbon.InvalidateControl(checkBoxOptionAddAttachments);
				_Ribbon.InvalidateControl(checkBoxOptionAddEmailTabMessage);
				_Ribbon.InvalidateControl(checkBoxOptionIncludeAttachmentsTabMessage);
				_Ribbon.InvalidateControl(checkBoxOptionAddAttachmentsTabMessage);
				}
			}

	    /// <summary>
	    /// Wraps the window a ribbon control sits in. A null Context gives a wrapper over null, and
	    /// callers test IsValid before using it. The Context object is used as the proxy, with no
	    /// parent object.
	    /// </summary>
	    private static ExplorerWrapper GetExplorerWrapperForControl(IRibbonControl control)
		    {
		    Explorer explorer;
		    object context = control.Context;
			if (context != null)
				{
				explorer = new Explorer((COMObject)null, context);
				}
		    else
			    {
			    explorer = null;
			    }

		    ExplorerWrapper explorerWrapper = new ExplorerWrapper(explorer);
		    return explorerWrapper;
		    }

	    /// <summary>
	    /// Like the explorer version: a wrapper over null when there is no context, otherwise one
	    /// over the inspector proxy.
	    /// </summary>
	    private static InspectorWrapper GetInspectorWrapperForControl(IRibbonControl control)
		    {
		    InspectorWrapper inspectorWrapper = new InspectorWrapper(null);
		    object context = control.Context;
		    if (context != null)
			    {
			    inspectorWrapper = new InspectorWrapper(new Inspector((COMObject)null, context));
				}
			return inspectorWrapper;
		    }

	    private static SendEmailAddOption GetSendEmailAddOptionInspectorForControl(IRibbonControl control)
		    {
		    // Starts from the saved default send option and replaces it with the mail item's own
		    // choice when the control's window is a mail inspector; errors are logged and the
		    // default is returned.
		    SendEmailAddOption sendEmailAddOption = Properties.Settings.Default.SendEmailAddOption;
		    try
			    {
			    using (InspectorWrapper inspectorWrapper = GetInspectorWrapperForControl(control))
				    {
				    if (inspectorWrapper.IsValid && inspectorWrapper.IsInspectorForMailItem)
						{
						sendEmailAddOption = inspectorWrapper.MailItemWrapper.SendOption;
						}
					}
			    }
		    catch (Exception ex)
			    {
				ExceptionHandler.HandleException(ex, "Unknown exception determining the send email add option for control.");
				}

		    return sendEmailAddOption;
	        }

	    private static SendEmailAddOption GetSendEmailAddOptionInlineResponseForControl(IRibbonControl control)
		    {
		    // Same lookup for a reply written inside the explorer, read from the active inline
		    // response, which is disposed after reading.
		    SendEmailAddOption sendEmailAddOption = Properties.Settings.Default.SendEmailAddOption;
		    try
			    {
			    using (ExplorerWrapper explorerWrapper = GetExplorerWrapperForControl(control))
				    {
				    if (explorerWrapper.IsValid && explorerWrapper.HasActiveInlineResponse)
					    {
					    using (MailItemWrapper mailItemWrapper = explorerWrapper.GetActiveInlineResponse())
						    {
						    sendEmailAddOption = mailItemWrapper.SendOption;
						    }
					    }
				    }
			    }
		    catch (Exception ex)
			    {
				ExceptionHandler.HandleException(ex, "Unknown exception determining the send email add option for control.");
				}

		    return sendEmailAddOption;
	        }

	    /// <summary>
	    /// The toggle buttons act as a three-way choice: pressing one stores its option, releasing
	    /// one stores DoNotAdd, and invalidation then re-queries all toggles. Example: with Add
	    /// pressed, clicking AddWithDetails stores AddWithDetails and Add shows released; clicking
	    /// AddWithDetails again stores DoNotAdd.
	    /// </summary>
	    private void SetSendEmailAddOptionInspector(IRibbonControl control, bool selected, SendEmailAddOption sendEmailAddOption)
		    {
		    try
			    {
			    using (InspectorWrapper inspectorWrapper = GetInspectorWrapperForControl(control))
				    {
				    if (inspectorWrapper.IsValid && inspectorWrapper.IsInspectorForMailItem)
				        {
					    if (selected)
						    {
						    inspectorWrapper.MailItemWrapper.SendOption = sendEmailAddOption;
						    }
					    else
						    {
						    inspectorWrapper.MailItemWrapper.SendOption = SendEmailAddOption.DoNotAdd;
						    }

					    InvalidateAddToggleButtons();
					    }
				    }
			    }
		    catch (Exception ex)
			    {
				ExceptionHandler.HandleException(ex, "Unknown exception setting the send email add option for control.");
				}
	        }

        private void SetSendEmailAddOptionInlineResponse(IRibbonControl control, bool selected, SendEmailAddOption sendEmailAddOption)
	        {
	        try
		        {
		        using (ExplorerWrapper explorerWrapper = GetExplorerWrapperForControl(control))
			        {
			        if (explorerWrapper.IsValid && explorerWrapper.HasActiveInlineResponse)
				        {
						// Same rule for inline responses; the option is computed first, and the
						// response wrapper is disposed right after the write.
						SendEmailAddOption newSendEmailAddOption = selected ? sendEmailAddOption : SendEmailAddOption.DoNotAdd;

				        using (MailItemWrapper mailItemWrapper = explorerWrapper.GetActiveInlineResponse())
					        {
					        mailItemWrapper.SendOption = newSendEmailAddOption;
					        }

						InvalidateAddToggleButtons();
						}
                    }
		        }
	        catch (Exception ex)
		        {
				ExceptionHandler.HandleException(ex, "Unknown exception setting the send email add option for control.");
				}
	        }

	    /// <summary>
	    /// Ribbon entry point for adding the selected mails: it wraps the control's explorer,
	    /// delegates, and disposes the wrapper; unexpected errors are logged and reported.
	    /// </summary>
	    private static void AddCurrentlySelectedMailItemsFromExplorer(IRibbonControl control, bool additionalDetailsRequired, EmailAttachmentOptions attachmentOptions)
		    {
		    try
			    {
			    using (ExplorerWrapper explorerWrapper = GetExplorerWrapperForControl(control))
				    {
				    AddCurrentlySelectedMailItemsFromExplorer(explorerWrapper, additionalDetailsRequired, attachmentOptions);
				    }
				}
			catch (Exception ex)
			    {
				ExceptionHandler.HandleException(ex, "Unknown exception adding selected mail items from explorer.");
				MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
            }

		private static void AddSelectedAttachmentsFromExplorer(IRibbonControl control, bool additionalDetailsRequired, EmailAttachmentOptions attachmentOptions)
			{
			try
				{
				using (ExplorerWrapper explorerWrapper = GetExplorerWrapperForControl(control))
					{
					// An invalid window does nothing; a false result from DocumentAdder is
					// reported to the user.
					if (explorerWrapper.IsValid && !DocumentAdder.AddAttachmentsToDocMax(explorerWrapper, additionalDetailsRequired, attachmentOptions, Properties.Settings.Default.AddCategory, path => MailItemWrapper.Open(explorerWrapper.Explorer.Application.Session, path)))
						{ 
						MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
						}
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception adding selected attachments from explorer.");
				MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}

		private static void AddMailItemFromInspector(IRibbonControl control, bool additionalDetailsRequired, EmailAttachmentOptions attachmentOptions)
		    {
		    try
			    {
			    using (InspectorWrapper inspectorWrapper = GetInspectorWrapperForControl(control))
				    {
				    // Adds the single mail shown in the inspector that hosts the control.
				    if (inspectorWrapper.IsValid && !DocumentAdder.AddEmailToDocMax(inspectorWrapper, additionalDetailsRequired, attachmentOptions, Properties.Settings.Default.AddCategory, path => MailItemWrapper.Open(inspectorWrapper.Inspector.Application.Session, path)))
					    {
						MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
						}
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception adding selected mail items from inspector.");
				MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
            }

		private static void AddSelectedAttachmentsFromInspector(IRibbonControl control, bool additionalDetailsRequired, EmailAttachmentOptions attachmentOptions)
			{
			try
				{
				using (InspectorWrapper inspectorWrapper = GetInspectorWrapperForControl(control))
					{
					// Adds the attachments selected in the inspector that hosts the control.
					if (inspectorWrapper.IsValid && !DocumentAdder.AddAttachmentsToDocMax(inspectorWrapper, additionalDetailsRequired, attachmentOptions, Properties.Settings.Default.AddCategory, path => MailItemWrapper.Open(inspectorWrapper.Inspector.Application.Session, path)))
						{ 
						MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
						}
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception adding selected attachments from inspector.");
				MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}

		private static void AddSelectedAttachmentsFromContextMenu(IRibbonControl control, bool additionalDetailsRequired, EmailAttachmentOptions attachmentOptions)
		    {
		    try
		        {
				// The attachment context menu passes the attachment selection itself as Context,
				// which is wrapped and handed to DocumentAdder; a null Context does nothing.
				object context = control.Context;
				if (context != null)
					{
					AttachmentSelection attachmentSelection = new AttachmentSelection((COMObject)null, context);
					if (attachmentSelection != null)
						{
						using (AttachmentSelectionWrapper attachmentSelectionWrapper = new AttachmentSelectionWrapper(attachmentSelection))
							{
							if (!DocumentAdder.AddAttachmentsToDocMax(attachmentSelectionWrapper, additionalDetailsRequired, attachmentOptions, Properties.Settings.Default.AddCategory, path => MailItemWrapper.Open(attachmentSelectionWrapper.AttachmentSelection.Application.Session, path)))
								{
								MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
								}
							}
						attachmentSelection = null;
						}
					context = null;
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception adding selected attachments from context menu.");
				MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
		    }

		/// <summary>
		/// Ribbon variant of the drive refresh: it shows no result dialogs, and the whole ribbon is
		/// invalidated even if the refresh throws, after which the exception reaches the caller.
		/// </summary>
		private void RefreshBCMaxDrives_Ribbon()
			{
            try
                {
                DocMaxOutlookGlobals.Instance.RefreshBCMaxDrives();
                }
            finally
                {
                InvalidateDriveLabels();
                }
			}

	    /// <summary>
	    /// Refreshes profiles and reports the outcome, checked in this order: error, no access to
	    /// any profile, or success.
	    /// </summary>
	    private static void RefreshDocumentProfiles()
		    {
			try
				{
				DocMaxOutlookGlobals.Instance.RefreshDocumentProfiles();

				if (DocMaxOutlookGlobals.Instance.DocumentProfileError)
					{
					MessageBox.Show("Could not load profiles.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				else if (!DocMaxOutlookGlobals.Instance.DocumentProfiles.Any())
					{
					MessageBox.Show("You do not have access to any profiles.", "No Profiles",
						 MessageBoxButton.OK, MessageBoxImage.Information);
					}
				else
					{
					MessageBox.Show("Completed retrieving document profiles.", "Complete",
						 MessageBoxButton.OK, MessageBoxImage.Information);
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception refreshing document profiles.");
				MessageBox.Show("Error refreshing. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
		    }

		#region DocMaxOutlookGlobals Events

		/// <summary>
		/// Ribbon handlers for the globals' events. Any drive or profile change invalidates the
		/// whole ribbon, because labels, menus and enabled states all depend on them.
		/// </summary>
		private void DocMaxOutlookGlobals_BCMaxDriveListUpdated(Object sender, EventArgs e)
		    {
		    if (_Ribbon != null)
			    {
			    _Ribbon.Invalidate();
			    }
		    }

		private void DocMaxOutlookGlobals_CurrentBCMaxDriveUpdated(Object sender, EventArgs e)
			{
			if (_Ribbon != null)
				{
				_Ribbon.Invalidate();
				}
			}

		private void DocMaxOutlookGlobals_CurrentDocumentProfileUpdated(Object sender, EventArgs e)
			{
			if (_Ribbon != null)
				{
				_Ribbon.Invalidate();
				}
			}

		private void DocMaxOutlookGlobals_DocumentProfilesUpdated(Object sender, EventArgs e)
			{
			if (_Ribbon != null)
				{
				_Ribbon.Invalidate();
				}
			}

		/// <summary>
		/// Option changes affect the check boxes, the Add buttons' enabled state and the toggles,
		/// so only those controls are re-queried.
		/// </summary>
		private void DocMaxOutlookGlobals_AddEmailOptionsUpdated(Object sender, EventArgs e)
		    {
		    InvalidateOptionButtons();
		    InvalidateAddButtons();
		    InvalidateAddToggleButtons();
		    }

		#endregion

        #region Ribbon Overrides

        public override string GetCustomUI(string RibbonID)
		    {
            // Office asks for the ribbon XML once per ribbon type. Initialisation runs first so
            // the globals and event hooks exist before any callback fires.
            InitializeAddin();

            string resourceText = String.Empty;
		    switch (RibbonID)
			    {
				case "Microsoft.Outlook.Explorer":
					// Explorer ribbons use the version-14 resource only for version 14 and the
					// later resource for every other version; read and compose ribbons use the
					// oldest resources only for version 12. Any other ribbon id gets an empty
					// string.
					if (OfficeVersion == 14)
					    {
						// Outlook 2010
						resourceText = GetResourceText("ZenviNix.OutlookAddIn.Ribbons.RibbonExplorer2010.xml");
						}
					else
					    {
						resourceText = GetResourceText("ZenviNix.OutlookAddIn.Ribbons.RibbonExplorer2013.xml");
					}
				    break;
				case "Microsoft.Outlook.Mail.Read":
					if (OfficeVersion == 12)
						{
						resourceText = GetResourceText("ZenviNix.OutlookAddIn.Ribbons.RibbonRead2007.xml");
						}
					else
					    {
						resourceText = GetResourceText("ZenviNix.OutlookAddIn.Ribbons.RibbonRead2010.xml");
					}
				    break;
				case "Microsoft.Outlook.Mail.Compose":
					if (OfficeVersion == 12)
						{
						resourceText = GetResourceText("ZenviNix.OutlookAddIn.Ribbons.RibbonCompose2007.xml");
						}
					else
					    {
						resourceText = GetResourceText("ZenviNix.OutlookAddIn.Ribbons.RibbonCompose2010.xml");
					}
				    break;
				}
		    return resourceText;
			}

	    public void Ribbon_Load(IRibbonUI ribbonUI)
		    {
		    // Stores the ribbon handle for invalidation and hooks the ribbon-side handlers to the
		    // globals' events.
		    _Ribbon = ribbonUI;

		    // Hook up events
		    DocMaxOutlookGlobals.Instance.BCMaxDrivesUpdated += DocMaxOutlookGlobals_BCMaxDriveListUpdated;
		    DocMaxOutlookGlobals.Instance.CurrentBCMaxDriveUpdated += DocMaxOutlookGlobals_CurrentBCMaxDriveUpdated;
			DocMaxOutlookGlobals.Instance.DocumentProfilesUpdated += DocMaxOutlookGlobals_DocumentProfilesUpdated;
			DocMaxOutlookGlobals.Instance.CurrentDocumentProfileUpdated += DocMaxOutlookGlobals_CurrentDocumentProfileUpdated;
		    DocMaxOutlookGlobals.Instance.AddEmailOptionsUpdated += DocMaxOutlookGlobals_AddEmailOptionsUpdated;
		    }

	    // Drive menu
	    public void BCMaxDriveSelected(IRibbonControl control)
		    {
		    // The tag holds the drive's ManagerReference, written by GetMenuBCMaxDrivesButtons.
		    SetCurrentBCMaxDriveByManagerReference(control.Tag);
		    }

		// Profile menu
		public void DocumentProfileSelected(IRibbonControl control)
			{
			// Tags are profile ids, with "0" for the (None) entry, as written by
			// GetMenuDocumentProfileButtons; long.Parse throws on any other text.
			SetCurrentDocumentProfileById(long.Parse(control.Tag));
			}

		// Error label
		public void ErrorButtonClick(IRibbonControl control)
			{
			// Retries drives if none are loaded, else profiles if they failed, using the refresh
			// that only invalidates the ribbon.
			RetryDrivesAndProfiles(RefreshBCMaxDrives_Ribbon);
			}

		// Login button
		public void LoginButtonClick(IRibbonControl control)
		    {
		    // Logs in with the user and password last typed into the ribbon. On success it retries
		    // loading, and the ribbon is invalidated either way so the login and error controls
		    // update.
		    Login();
		    if (DocMaxOutlookGlobals.Instance.BCMaxConnector.IsLoggedIn)
			    {
			    RetryDrivesAndProfiles(RefreshBCMaxDrives_Ribbon);
			    }

		    _Ribbon?.Invalidate();
		    }

		public Boolean GetLoginVisible(IRibbonControl control)
		    {
		    return GetLoginVisible();
		    }

	    public void OnChangeLoginUser(IRibbonControl control, String text)
		    {
		    // These change callbacks keep the latest text so LoginButtonClick can use it.
		    SetLoginUser(text);
		    }

	    public void OnChangeLoginPassword(IRibbonControl control, String text)
		    {
		    SetLoginPassword(text);
		    }

	    // Toggle buttons
		public void ToggleButtonInspectorDoNotAddClick(IRibbonControl control, bool selected)
			{
			// Each toggle forwards its fixed option; SetSendEmailAddOptionInspector turns a
			// release into DoNotAdd.
			SetSendEmailAddOptionInspector(control, selected, SendEmailAddOption.DoNotAdd);
			}

		public void ToggleButtonInspectorAddClick(IRibbonControl control, bool selected)
			{
			SetSendEmailAddOptionInspector(control, selected, SendEmailAddOption.Add);
			}

		public void ToggleButtonInspectorAddWithDetailsClick(IRibbonControl control, bool selected)
			{
			SetSendEmailAddOptionInspector(control, selected, SendEmailAddOption.AddWithDetails);
			}

		public void ToggleButtonInlineResponseDoNotAddClick(IRibbonControl control, bool selected)
			{
			SetSendEmailAddOptionInlineResponse(control, selected, SendEmailAddOption.DoNotAdd);
			}

		public void ToggleButtonInlineResponseAddClick(IRibbonControl control, bool selected)
			{
			SetSendEmailAddOptionInlineResponse(control, selected, SendEmailAddOption.Add);
			}

		public void ToggleButtonInlineResponseAddWithDetailsClick(IRibbonControl control, bool selected)
			{
			SetSendEmailAddOptionInlineResponse(control, selected, SendEmailAddOption.AddWithDetails);
			}

	    // Add buttons
	    public void ButtonAddExplorerClick(IRibbonControl control)
			{
			// false asks for no additional details; the with-details variants below pass true.
			// Attachment options are read at click time.
			AddCurrentlySelectedMailItemsFromExplorer(control, false, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddWithDetailsExplorerClick(IRibbonControl control)
			{
			AddCurrentlySelectedMailItemsFromExplorer(control, true, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddReadClick(IRibbonControl control)
			{
			AddMailItemFromInspector(control, false, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddWithDetailsReadClick(IRibbonControl control)
			{
			AddMailItemFromInspector(control, true, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddAttachmentContextMenuClick(IRibbonControl control)
			{
			AddSelectedAttachmentsFromContextMenu(control, false, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddWithDetailsAttachmentContextMenuClick(IRibbonControl control)
			{
			AddSelectedAttachmentsFromContextMenu(control, true, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddAttachmentExplorerClick(IRibbonControl control)
			{
			AddSelectedAttachmentsFromExplorer(control, false, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddWithDetailsAttachmentExplorerClick(IRibbonControl control)
			{
			AddSelectedAttachmentsFromExplorer(control, true, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddAttachmentReadClick(IRibbonControl control)
			{
			AddSelectedAttachmentsFromInspector(control, false, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddWithDetailsAttachmentReadClick(IRibbonControl control)
			{
			AddSelectedAttachmentsFromInspector(control, true, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddAttachmentClick(IRibbonControl control)
			{
			// Routes to the same context-menu attachment handler as
			// ButtonAddAttachmentContextMenuClick.
			AddSelectedAttachmentsFromContextMenu(control, false, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		public void ButtonAddWithDetailsAttachmentClick(IRibbonControl control)
			{
			AddSelectedAttachmentsFromContextMenu(control, true, DocMaxOutlookGlobals.Instance.AttachmentOptions);
			}

		// Settings button
		public void ButtonConfigurationClick(IRibbonControl control)
	        {
	        ShowSettingsDialog();
	        }

	    // Drive refresh botton
	    public void RefreshBCMaxDrivesClick(IRibbonControl control)
		    {
		    // Ribbon drive refresh with result dialogs, unlike RefreshBCMaxDrives_Ribbon.
		    RefreshBCMaxDrives();
		    }

	    // Profile refresh button
	    public void RefreshDocumentProfileClick(IRibbonControl control)
		    {
		    RefreshDocumentProfiles();
		    }

	    // Option check boxes
	    public void OptionAddEmailChanged(IRibbonControl control, Boolean isPressed)
		    {
		    // isPressed is ignored: the option is flipped in the globals, and the
		    // AddEmailOptionsUpdated handler re-queries the check boxes.
		    DocMaxOutlookGlobals.Instance.ToggleAttachmentOptionValue(EmailAttachmentOptions.AddEmail);
		    }

		public void OptionIncludeAttachmentsChanged(IRibbonControl control, Boolean isPressed)
			{
			DocMaxOutlookGlobals.Instance.ToggleAttachmentOptionValue(EmailAttachmentOptions.IncludeAttachmentsWithEmail);
			}

		public void OptionAddAttachmentsChanged(IRibbonControl control, Boolean isPressed)
			{
			DocMaxOutlookGlobals.Instance.ToggleAttachmentOptionValue(EmailAttachmentOptions.AddAttachments);
			}

		// Menus
	    public string GetMenuBCMaxDrivesButtons(IRibbonControl control)
		    {
		    // Builds the dynamic menu XML for the drive list; with no drives the result is an
		    // empty string. Example with drives "beta" and "Alpha" and control id "menuDrives":
		    // buttons menuDrives_Button0 "Alpha" and menuDrives_Button1 "beta", each tagged with
		    // its ManagerReference and calling BCMaxDriveSelected, then a separator and a Refresh
		    // button.
		    StringBuilder sb = new StringBuilder();
		    XmlWriterSettings settings = new XmlWriterSettings();
		    // Leaving out the XML declaration gives a bare menu element as the content.
		    settings.OmitXmlDeclaration = true;
		    using (XmlWriter writer = XmlWriter.Create(sb, settings))
			    {
                try
                    {
                    if (DocMaxOutlookGlobals.Instance.BCMaxDrives.Count > 0)
                        {
                        writer.WriteStartElement("menu", RibbonSchemaNamespace);

						int buttonCount = 0;
                        List<BCMaxDrive> driveList = DocMaxOutlookGlobals.Instance.BCMaxDrives.OrderBy(drive => drive.DisplayText.ToLowerInvariant()).ToList();
                        foreach (BCMaxDrive drive in driveList)
                            {
                            writer.WriteStartElement("button");
                            // Ids combine the requesting control's id with a counter, so they are
                            // unique within this menu.
                            writer.WriteAttributeString("id", control.Id + "_Button" + buttonCount++);
                            writer.WriteAttributeString("onAction", "BCMaxDriveSelected");
                            writer.WriteAttributeString("label", drive.DisplayText);
                            writer.WriteAttributeString("tag", drive.ManagerReference);
                            writer.WriteEndElement();
                            }

                        writer.WriteStartElement("menuSeparator");
                        writer.WriteAttributeString("id", "separatorBCMaxDrives");
                        writer.WriteEndElement();

                        writer.WriteStartElement("button");
                        writer.WriteAttributeString("id", "menuBCMaxDrivesRefreshButton");
                        writer.WriteAttributeString("onAction", "RefreshBCMaxDrivesClick");
                        writer.WriteAttributeString("getImage", "GetRefreshImage");
                        writer.WriteAttributeString("label", "Refresh");
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                        }
                    }
                catch (Exception ex)
                    {
                    ExceptionHandler.HandleException(ex, "Unknown exception getting the content for the BCMax drives menu.");
                    // On failure the buffered text is discarded before returning.
                    sb.Clear();
                    }
			    }
		    // Read after the writer's using block, so everything written has been flushed into the
		    // builder.
		    return sb.ToString();
		    }

	    /// <summary>
	    /// Builds the profile menu XML. Unlike the drive menu, it always contains a menu with a
	    /// Refresh button; the (None) entry, the profiles by lower-cased name and a separator are
	    /// added only when profiles exist.
	    /// </summary>
	    public string GetMenuDocumentProfileButtons(IRibbonControl control)
		    {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
			    {
			    try
				    {
                    writer.WriteStartElement("menu", RibbonSchemaNamespace);
                    if (DocMaxOutlookGlobals.Instance.DocumentProfiles.Any())
	                    {
						// Add (None)
						writer.WriteStartElement("button");
						writer.WriteAttributeString("id", control.Id + "_ButtonNone");
						writer.WriteAttributeString("onAction", "DocumentProfileSelected");
						writer.WriteAttributeString("label", "(None)");
						// Tag "0" selects no profile through DocumentProfileSelected.
						writer.WriteAttributeString("tag", "0");
						writer.WriteEndElement();

						List<DocumentProfile> profileList = DocMaxOutlookGlobals.Instance.DocumentProfiles.OrderBy(profile => profile.DisplayName.ToLowerInvariant()).ToList();
                        foreach (DocumentProfile profile in profileList)
                            {
                            writer.WriteStartElement("button");
                            // Ids use the profile Id, so they stay unique as long as the profile
                            // ids are.
                            writer.WriteAttributeString("id", control.Id + "_Button" + profile.Id);
                            writer.WriteAttributeString("onAction", "DocumentProfileSelected");
                            writer.WriteAttributeString("label", profile.DisplayName);
                            writer.WriteAttributeString("tag", profile.Id.ToString());
                            writer.WriteEndElement();
                            }

                        writer.WriteStartElement("menuSeparator");
                        writer.WriteAttributeString("id", "separatorMenuDocumentProfile");
                        writer.WriteEndElement();
	                    }

					writer.WriteStartElement("button");
					writer.WriteAttributeString("id", "menuDocumentProfileRefreshButton");
					writer.WriteAttributeString("onAction", "RefreshDocumentProfileClick");
					writer.WriteAttributeString("getImage", "GetRefreshImage");
					writer.WriteAttributeString("label", "Refresh");
					writer.WriteEndElement();

					writer.WriteEndElement();
					}
				catch (Exception ex)
				    {
				ExceptionHandler.HandleException(ex, "Unknown exception getting the content for the document profiles menu.");
				sb.Clear();
				    }
			    }
		    return sb.ToString();
	    }

		// GetEnabled methods (Explorer)
		public Boolean GetExplorerAddWithProfileButtonEnabled(IRibbonControl control)
			{
			// Explorer Add buttons need at least one selected mail item; the with-profile variant
			// also needs a current profile.
			return GetExplorerAddWithProfileButtonEnabled(() => GetExplorerWrapperForControl(control));
			}

		public Boolean GetExplorerAddWithDetailsButtonEnabled(IRibbonControl control)
			{
			return GetExplorerAddWithDetailsButtonEnabled(() => GetExplorerWrapperForControl(control));
			}

		// GetEnabled methods (Context Menu)
		public Boolean GetContextMenuAddWithProfileButtonEnabled(IRibbonControl control)
			{
			// Context-menu buttons skip the selection count check and only need a valid window.
			return GetExplorerAddWithProfileButtonEnabled(() => GetExplorerWrapperForControl(control), false);
			}

		public Boolean GetContextMenuAddWithDetailsButtonEnabled(IRibbonControl control)
			{
			return GetExplorerAddWithDetailsButtonEnabled(() => GetExplorerWrapperForControl(control), false);
			}

		// GetEnabled methods (Read)
		public Boolean GetReadAddWithProfileButtonEnabled(IRibbonControl control)
			{
			// Read and compose windows depend only on the add-in-wide conditions; true requires a
			// current profile.
			return GetAddButtonEnabledCore(true);
			}

		public Boolean GetReadAddWithDetailsButtonEnabled(IRibbonControl control)
			{
			return GetAddButtonEnabledCore(false);
			}


		// GetEnabled methods (Compose)
		public Boolean GetComposeDoNotAddButtonEnabled(IRibbonControl control)
		    {
		    return true;
		    }

		public Boolean GetComposeAddWithProfileButtonEnabled(IRibbonControl control)
			{
			return GetAddButtonEnabledCore(true);
			}

		public Boolean GetComposeAddWithDetailsButtonEnabled(IRibbonControl control)
			{
			return GetAddButtonEnabledCore(false);
			}

		// GetEnabled add-in
		public Boolean GetAddInEnabled(IRibbonControl control)
			{
			return GetAddInEnabled();
			}

		// Context Menu profile dropdown enabled
		public Boolean GetContextMenuProfileEnabled(IRibbonControl control)
			{
			// The context menu's profile dropdown needs adding to be possible and at least one
			// loaded profile.
			return DocMaxOutlookGlobals.Instance.CanAddDocument && DocMaxOutlookGlobals.Instance.DocumentProfiles.Any();
			}

		// GetEnabled options
		public Boolean GetOptionIncludeAttachmentsEnabled(IRibbonControl control)
			{
			return GetOptionIncludeAttachmentsEnabled();
			}

        // Ribbon images
        public Bitmap GetDoNotAddSmallImage(IRibbonControl control)
	        {
	        return GetBitmapEmbeddedResource("OutlookIconDocumentDoNotAddSmall.png");
			}

		public Bitmap GetAddImage(IRibbonControl control)
			{
			return GetBitmapEmbeddedResource("OutlookIconDocumentAdd.png");
			}

		public Bitmap GetAddSmallImage(IRibbonControl control)
			{
			return GetBitmapEmbeddedResource("OutlookIconDocumentAddSmall.png");
			}

		public Bitmap GetAddWithDetailImage(IRibbonControl control)
			{
			return GetBitmapEmbeddedResource("OutlookIconDocumentAddWithDetail.png");
			}

		public Bitmap GetAddWithDetailSmallImage(IRibbonControl control)
			{
			return GetBitmapEmbeddedResource("OutlookIconDocumentAddWithDetailSmall.png");
			}

		public Bitmap GetConfigurationImage(IRibbonControl control)
		    {
		    return GetBitmapEmbeddedResource("OutlookIconConfiguration.png");
			}

		public Bitmap GetRefreshImage(IRibbonControl control)
			{
			return GetBitmapEmbeddedResource("OutlookIconRefresh.png");
			}

	    private Bitmap GetBitmapEmbeddedResource(string resourceFileName)
	        {
            // Loads an embedded image by file name under a fixed resource prefix, from the
            // assembly that defines DocMaxOutlookGlobals.
            Assembly myAssembly = typeof(DocMaxOutlookGlobals).Assembly;
            // The bitmap is copied, as one read from a stream needs the stream for its lifetime
            using (Stream myStream = myAssembly.GetManifestResourceStream("ZenviNix.OutlookAddin.ZenviNixAddIn.Resources." + resourceFileName))
            using (Image image = Bitmap.FromStream(myStream))
                {
	            return new Bitmap(image);
                }
	        }

		// Ribbon static text
		public String GetDoNotAddButtonLabel(IRibbonControl control)
	        {
	        return "Do Not Add";
	        }

	    public String GetAddWithProfileButtonLabel(IRibbonControl control)
	        {
			// The small form shows "Add with Profile: <profile>" on one line; the large form
			// indents by two spaces and puts the profile on a second line.
			return GetAddWithProfileButtonLabel(false);
	        }

		public String GetAddWithProfileButtonLabelLarge(IRibbonControl control)
			{
			return GetAddWithProfileButtonLabel(true);
			}

	    public String GetAddWithDetailsButtonLabel(IRibbonControl control)
	        {
			return GetAddWithDetailsButtonLabel(false);
			}

		public String GetAddWithDetailsButtonLabelLarge(IRibbonControl control)
			{
			return GetAddWithDetailsButtonLabel(true);
			}

		public String GetMenuBCMaxDriveLabel(IRibbonControl control)
		    {
		    return GetMenuBCMaxDriveLabel();
		    }

		public String GetLabelDocumentProfileLabel(IRibbonControl control)
			{
			return GetMenuDocumentProfileLabel();
			}

		public String GetErrorLabel(IRibbonControl control)
			{
			return GetDriveOrProfileErrorMessage();
			}

	    // Toggle/checkbox getpressed methods 
	    public bool GetToggleButtonInspectorDoNotAddPressed(IRibbonControl control)
		    {
		    // Pressed states are derived from the one stored option, so at most one of the three
		    // inspector toggles shows as pressed.
		    return GetSendEmailAddOptionInspectorForControl(control) == SendEmailAddOption.DoNotAdd;
	        }

	    public bool GetToggleButtonInspectorAddPressed(IRibbonControl control)
		    {
		    return GetSendEmailAddOptionInspectorForControl(control) == SendEmailAddOption.Add;
	        }

	    public bool GetToggleButtonInspectorAddWithDetailsPressed(IRibbonControl control)
		    {
		    return GetSendEmailAddOptionInspectorForControl(control) == SendEmailAddOption.AddWithDetails;
	        }

	    public bool GetToggleButtonInlineResponseDoNotAddPressed(IRibbonControl control)
		    {
		    return GetSendEmailAddOptionInlineResponseForControl(control) == SendEmailAddOption.DoNotAdd;
	        }

	    public bool GetToggleButtonInlineResponseAddPressed(IRibbonControl control)
		    {
		    return GetSendEmailAddOptionInlineResponseForControl(control) == SendEmailAddOption.Add;
	        }

	    public bool GetToggleButtonInlineResponseAddWithDetailsPressed(IRibbonControl control)
		    {
		    return GetSendEmailAddOptionInlineResponseForControl(control) == SendEmailAddOption.AddWithDetails;
			}


		// GetPressed options
		public Boolean GetOptionAddEmailPressed(IRibbonControl control)
			{
			return GetOptionAddEmailValue();
			}

		public Boolean GetOptionIncludeAttachmentsPressed(IRibbonControl control)
		    {
		    return GetOptionIncludeAttachmentsValue();
		    }

		public Boolean GetOptionAddAttachmentsPressed(IRibbonControl control)
			{
			return GetOptionAddAttachmentsValue();
			}

		// Screentips
		public String GetDoNotAddEmailScreentip(IRibbonControl control)
		    {
		    return "Do not add the email to DocMax";
		    }

		public String GetAddEmailScreentip(IRibbonControl control)
		    {
		    return "Add the email directly to DocMax";
		    }

		public String GetAddEmailWithDetailsScreentip(IRibbonControl control)
		    {
		    return "Add the email to DocMax with additional details";
		    }

		public String GetAddAttachmentScreentip(IRibbonControl control)
			{
			return "Add the selected attachments to DocMax";
			}

		public String GetAddAttachmentWithDetailsScreentip(IRibbonControl control)
			{
			return "Add the selected attachments to DocMax with additional details";
			}

		// Suppertips
		public String GetDoNotAddEmailSupertip(IRibbonControl control)
		    {
		    // NOTE: This is using Outlook default wording
		    return "Do not add the email or any of its attachments to DocMax.";
		    }

		public String GetAddEmailSupertip(IRibbonControl control)
		    {
		    // The direct-add tip changes when no profile is selected, since
		    // GetAddButtonEnabledCore then keeps the with-profile buttons disabled.
		    if (DocMaxOutlookGlobals.Instance.CurrentDocumentProfile == null)
			    {
			    return "An email cannot be added directly to DocMax without a profile. Select a profile or use the Add with Details button.";
			    }
			else
			    {
				return "Add the email directly to DocMax, applying the selected profile.";
				}
	        }

	    public String GetAddEmailWithDetailsSupertip(IRibbonControl control)
		    {
		    return "Add the email to DocMax, applying the selected profile. Additional properties can be added.";
		    }

	    public String GetAddAttachmentSupertip(IRibbonControl control)
		    {
		    return "Add the selected attachments to DocMax applying the selected profile.";
		    }

		public String GetAddAttachmentWithDetailsSupertip(IRibbonControl control)
			{
			return "Add the selected attachments to DocMax applying the selected profile. Additional properties can be added.";
			}

		// Visibility stuff
		public Boolean GetMenuBCMaxDrivesVisible(IRibbonControl control)
	        {
	        // Visibility callbacks delegate to the shared helpers, which the classic
	        // UpdateControlsStatuses also uses.
	        return GetMenuBCMaxDrivesVisible();
	        }

	    public Boolean GetErrorVisible(IRibbonControl control)
		    {
		    return GetErrorVisible();
	        }

	    public Boolean GetProfileVisible(IRibbonControl control)
	        {
	        return GetProfileVisible();
		    }

		#endregion

		#endregion

		#region Private methods

		#region Common

		/// <summary>
		/// Finds the manifest resource whose name matches ignoring case and returns its text; with
		/// no match it returns null, which GetCustomUI passes on to Office.
		/// </summary>
		private static string GetResourceText(String resourceName)
            {
            Assembly asm = Assembly.GetExecutingAssembly();
            String[] resourceNames = asm.GetManifestResourceNames();
            for (Int32 i = 0; i < resourceNames.Length; ++i)
                {
                if (String.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                        {
                        if (resourceReader != null)
                            {
                            return resourceReader.ReadToEnd();
                            }
                        }
                    }
                }
            return null;
            }

        /// <summary>
        /// Refresh with user feedback: an error flag wins over an empty list, which wins over
        /// success. Exceptions are logged and also reported.
        /// </summary>
        private void RefreshBCMaxDrives()
            {
            try
                {
                DocMaxOutlookGlobals.Instance.RefreshBCMaxDrives();

                // Deal with the BCMax reset after refreshing
                if (DocMaxOutlookGlobals.Instance.BCMaxDriveError)
	                {
                    MessageBox.Show("Could not load drive information.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                else if (!DocMaxOutlookGlobals.Instance.BCMaxDrives.Any())
	                {
                    MessageBox.Show("You do not have access to any drives.", "No Drives",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                else
                    {
                    MessageBox.Show("BCMax drive update complete.", "Complete",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            catch (Exception ex)
                {
                ExceptionHandler.HandleException(ex, "Unknown exception refreshing BCMax drives.");
				MessageBox.Show("Error refreshing. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
               }
            }

		private string GetDriveOrProfileErrorMessage()
			{
            // We are showing the "No drives" error label when profiles have not been loaded
            String message = String.Empty;
            try
	            {
	            // Priority is drive error, then profile error, then an empty drive list; otherwise
	            // the empty string, which the classic label holds while hidden.
	            if (DocMaxOutlookGlobals.Instance.BCMaxDriveError)
		            {
		            message = "Error loading drives";
		            }
	            else if (DocMaxOutlookGlobals.Instance.DocumentProfileError)
		            {
		            message = "Error loading profiles";
		            }
	            else if (!DocMaxOutlookGlobals.Instance.BCMaxDrives.Any())
		            {
		            message = "No drives found";
		            }
	            }
			catch (Exception ex)
	            {
		        ExceptionHandler.HandleException(ex, "Unknown exception getting the text for the error label.");
	            }

            return message;
	        }

		/// <summary>
		/// Retries only what is missing. With no drives it runs the given drive refresh; with
		/// drives but a profile error it refreshes profiles; otherwise it does nothing. A null
		/// action falls back to the refresh that shows dialogs.
		/// </summary>
		private void RetryDrivesAndProfiles(Action refreshDrivesAction)
			{
			if (refreshDrivesAction == null)
				{
				refreshDrivesAction = RefreshBCMaxDrives;
				}
			
			try
				{
				if (!DocMaxOutlookGlobals.Instance.BCMaxDrives.Any())
					{
					refreshDrivesAction();
					}
				else if (DocMaxOutlookGlobals.Instance.DocumentProfileError)
					{
					RefreshDocumentProfiles();
					}
				}
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex);
				MessageBox.Show("Error refreshing. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}

	    private Boolean GetAddInEnabled()
		    {
		    return DocMaxOutlookGlobals.Instance.CanAddDocument;
		    }

		private void SetCurrentBCMaxDriveByManagerReference(string managerReference)
		    {
		    try
		        {
                // Errors from the globals are logged and not thrown back to the ribbon or menu
                // click that called this.
                DocMaxOutlookGlobals.Instance.SetCurrentBCMaxDriveByManagerReference(managerReference);
                }
			catch (Exception ex)
		        {
				ExceptionHandler.HandleException(ex);
				}
		    }

		private void SetCurrentDocumentProfileById(long profileId)
	        {
	        try
	            {
				DocMaxOutlookGlobals.Instance.SetCurrentDocumentProfileById(profileId);
	            }
			catch (Exception ex)
	            {
				ExceptionHandler.HandleException(ex);
				}
	        }

		private void Login()
            {
            try
                {
                // Login failures are only logged; callers check IsLoggedIn afterwards.
                DocMaxOutlookGlobals.Instance.BCMaxConnector.Login(_LoginUser, _Password);
                }
            catch (Exception ex)
                {
                ExceptionHandler.HandleException(ex);
                }
            }

	    private void SetLoginUser(String userName)
		    {
		    _LoginUser = userName;
		    }

	    private void SetLoginPassword(String password)
		    {
		    _Password = password;
		    }

		private String GetMenuBCMaxDriveLabel()
            {
            // Falls back to "Select Drive" when there is no current drive or reading it fails.
            String result = "Select Drive";
            try
                {
                if (DocMaxOutlookGlobals.Instance.CurrentBCMaxDrive != null)
                    {
                    result = DocMaxOutlookGlobals.Instance.CurrentBCMaxDrive.DisplayText;
                    }
                }
            catch (Exception ex)
                {
                ExceptionHandler.HandleException(ex, "Unknown exception getting the text for the BCMax drive menu.");
                }

            return result;
            }

	    private String GetMenuDocumentProfileLabel()
			{
			try
			    {
			    // Having no loaded profiles takes precedence over a missing selection; errors show
			    // "Error" as the label.
			    if (!DocMaxOutlookGlobals.Instance.DocumentProfiles.Any())
				    {
				    // Profiles have not been loaded
				    return "No Active Profiles";
					}
				else if (DocMaxOutlookGlobals.Instance.CurrentDocumentProfile == null)
					{
					return "(No Profile)";
					}
				else
					{
					return DocMaxOutlookGlobals.Instance.CurrentDocumentProfile.DisplayName;
					}
			    }
			catch (Exception ex)
				{
				ExceptionHandler.HandleException(ex, "Unknown exception getting the text for the current document profile label.");
				return "Error";
				}
			}

	    private Boolean GetOptionAddEmailValue()
		    {
		    return DocMaxOutlookGlobals.Instance.AttachmentOptions.HasFlag(EmailAttachmentOptions.AddEmail);
		    }

		private Boolean GetOptionIncludeAttachmentsValue()
			{
			// Include Attachments counts as on only while Add Email is on. Example: AddEmail with
			// IncludeAttachmentsWithEmail gives true; IncludeAttachmentsWithEmail alone gives
			// false, and the button is also disabled.
			return GetOptionAddEmailValue() && DocMaxOutlookGlobals.Instance.AttachmentOptions.HasFlag(EmailAttachmentOptions.IncludeAttachmentsWithEmail);
			}

		private Boolean GetOptionIncludeAttachmentsEnabled()
			{
			return GetOptionAddEmailValue();
			}

	    private Boolean GetOptionAddAttachmentsValue()
		    {
		    return DocMaxOutlookGlobals.Instance.AttachmentOptions.HasFlag(EmailAttachmentOptions.AddAttachments);
		    }

	    private Boolean GetExplorerAddWithProfileButtonEnabled(Func<ExplorerWrapper> getExplorerWrapperForControlAction, Boolean checkSelectedItemCount = true)
		    {
		    // true means a current profile is required; the with-details variant passes false.
		    return GetExplorerAddButtonEnabled(getExplorerWrapperForControlAction, true, checkSelectedItemCount);
		    }

	    private Boolean GetExplorerAddWithDetailsButtonEnabled(Func<ExplorerWrapper> getExplorerWrapperForControlAction, Boolean checkSelectedItemCount = true)
		    {
		    return GetExplorerAddButtonEnabled(getExplorerWrapperForControlAction, false, checkSelectedItemCount);
		    }

	    private Boolean GetExplorerAddButtonEnabled(Func<ExplorerWrapper> getExplorerWrapperForControlAction, Boolean profileRequired, Boolean checkSelectedItemCount)
        {
            // Checks the add-in-wide conditions first and only then builds the explorer wrapper
            // through the callback, disposing it afterwards. An invalid window or any exception
            // disables the button; with the count check on, the window also needs a selected mail
            // item.
            Boolean enabled = GetAddButtonEnabledCore(profileRequired);
		    if (enabled)
			    {
				try
					{
				    using (ExplorerWrapper explorerWrapper = getExplorerWrapperForControlAction())
				        {
						if (explorerWrapper.IsValid)
						    {
						    if (checkSelectedItemCount)
							    {
							    enabled = explorerWrapper.SelectedMailItems.Count() > 0;
							    }
						    }
					    else
					        {
					        enabled = false;
					        }
				    }
					}
				catch (Exception ex)
					{
					ExceptionHandler.HandleException(ex, "Unknown exception in explorer selection change event handler.");
					enabled = false;
					}
			    }
	        return enabled;
	        }

	    private static bool GetAddButtonEnabledCore(Boolean profileRequired)
		    {
		    // Three conditions: adding is possible, at least one attachment option is set, and,
		    // when required, a profile is selected. Example: with no profile and profileRequired
		    // true, the result is false even if the other two hold.
		    return DocMaxOutlookGlobals.Instance.CanAddDocument && DocMaxOutlookGlobals.Instance.AnyAttachmentOptionsSet && (!profileRequired || DocMaxOutlookGlobals.Instance.CurrentDocumentProfile != null);
		    }

		private Boolean GetMenuBCMaxDrivesVisible()
            {
            try
                {
                return DocMaxOutlookGlobals.Instance.BCMaxDrives.Count > 0;
                }
            catch (Exception ex)
                {
                ExceptionHandler.HandleException(ex, "Unknown exception getting the visibility of the BCMax drive menu.");
                }
            return false;
            }

        private Boolean GetErrorVisible()
            {
            // Error controls show only for a logged-in user who cannot add; a logged-out user sees
            // the login controls instead.
            return !DocMaxOutlookGlobals.Instance.CanAddDocument && DocMaxOutlookGlobals.Instance.BCMaxConnector.IsLoggedIn;
            }

        private Boolean GetLoginVisible()
            {
            return !DocMaxOutlookGlobals.Instance.BCMaxConnector.IsLoggedIn;
            }

	    private Boolean GetProfileVisible()
		    {
		    return DocMaxOutlookGlobals.Instance.CanAddDocument;
		    }

		/// <summary>
		/// Shared by the classic and ribbon paths. An invalid wrapper adds nothing, while a false
		/// result from DocumentAdder or an exception shows the error message.
		/// </summary>
		private static void AddCurrentlySelectedMailItemsFromExplorer(ExplorerWrapper explorerWrapper, Boolean additionalDetailsRequired, EmailAttachmentOptions attachmentOptions)
		    {
		    try
		        {
				if (explorerWrapper.IsValid)
					{
				    if (!DocumentAdder.AddEmailsToDocMax(explorerWrapper, additionalDetailsRequired, attachmentOptions, Properties.Settings.Default.AddCategory, path => MailItemWrapper.Open(explorerWrapper.Explorer.Application.Session, path)))
					    {
						MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
						}
					}

				}
			catch (Exception ex)
		        {
				ExceptionHandler.HandleException(ex, "Unknown exception adding selected mail items from explorer.");
				MessageBox.Show("Error adding to DocMax. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
		        }
		    }

		private void ShowSettingsDialog()
            {
            try
                {
                // Opens the configuration form modally and centred, bound to a fresh view model;
                // errors are logged.
                FormConfiguration settingsForm = new FormConfiguration();
                settingsForm.DataContext = new ConfigurationViewModel();
                settingsForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                settingsForm.ShowDialog();
                }
            catch (Exception ex)
                {
                ExceptionHandler.HandleException(ex, "Exception displaying the configuration form.");
                }
            }

	    private string GetAddWithProfileButtonLabel(bool large = false)
		    {
		    // Example: profile "Legal" gives "Add with Profile: Legal"; with no profiles loaded
		    // the text ends in "No Active Profiles".
		    return (large ? "  " : "") + "Add with Profile:" + (large ? Environment.NewLine : " ") + GetMenuDocumentProfileLabel();
	        }

	    private string GetAddWithDetailsButtonLabel(bool large = false)
		    {
		    return (large ? "  " : "") + "Add with Details";
	        }

		#endregion

		#endregion
    }
}
