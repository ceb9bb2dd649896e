/*
 * Builds a WPF month view of schedules entirely in code. It has a month/year navigator, status
 * filter links, a Type/Group filter list, an add-schedule form overlay, an action menu and one
 * ScheduleDetails row per day of the chosen month. A load starts in DisplayScheduleOfServer, which
 * detaches the combo handlers and runs a background thread under obLock. That thread reads the
 * combos and rebuilds blank day rows through the dispatcher, fetches activities through the shared
 * SchedulesLogic, fills the matching rows and reattaches the handlers. Assistant replies take the
 * same route through HandleResponse. Checked rows fill lstSelectedSchedule, which drives the
 * action menu, and Delete drains that list on its own thread.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using VisualPanel;
using TelmeRel.CustomControl.Schedules;
using AssistantLib.Data;
using GalveLio.Logic;
using AssistantLib.Logic;
#endregion
#pragma warning disable 1591

namespace TelmeRel.CustomControl.Schedules
{
    /// <summary>
    /// Interaction logic for SchedulesListUC.xaml
    /// </summary>
    public partial class SchedulesListUC : UserControl
    {
        #region Global Variable

        /// <summary>
        /// Shared logic object supplied by the constructor. The control reads and writes its fields
        /// (lstSchedules, strActivtyTypeId, strGroupFilterId, isOnDateClickAdd, the type and group
        /// lists) and subscribes to its evtDisplayQueueMessage, so every load and every row update
        /// goes through this one instance.
        /// </summary>
        TelmeRel.CustomControl.Schedules.Library.Logic.SchedulesLogic obSchedulesLogic = null;

        public ScrollViewer ScheduleListScroll;
        public StackPanel MainStack;
        public StackPanel ScheduleListMainStack;
        public StackPanel AddScheduleImageStack;
        public StackPanel MonthYearStack;
        /// <summary>
        /// Current status filter key: "all", "scheduled", "complete", "outstanding" or "draft", as
        /// the link handlers and HandleFilters set it. AddBlankSchedule uses it to pick which days
        /// get rows, and both fetch paths pass it to SchedulesLogic. The starting value "scheduled"
        /// matches ScheduledTxt being the bold link after UpdateStyleScheduleList runs.
        /// </summary>
        public string strFilter = "scheduled";
        public Grid MainGrid;
        public Grid AddScheduleImageGrid;
        public Grid ScheduleListGrid;
        public Grid AddNewScheduleGrid;
        public WrapPanel FilterStack;
        public WrapPanel MonthAddWrap;
        public DockPanel MainDockPanel;

        public TextBlock TitleTxt;
        public TextBlock TextTxt;
        public TextBlock ScheduleCountTxt;
        public TextBlock AllTxt;
        public TextBlock ScheduledTxt;
        public TextBlock CompleteTxt;
        public TextBlock OutstandingTxt;
        public TextBlock DraftTxt;

        public Button AddScheduleBtn;
        public Image AddScheduleImg;

        public Image PrevMonthImg;
        public Image NextMonthImg;
        public ComboBox MonthCmb;
        public ComboBox YearCmb;
        public CheckBox SelectAllChkBx;

        /// <summary>
        /// Each size array pairs index by index with the unit array of the same prefix, and both go
        /// to obCommonFun.AddRowCol. MainGrid therefore gets 3 columns and 10 rows. Its children
        /// are placed by index: MonthAddWrap in row 1, TextTxt in row 2, AddScheduleImageStack1 in
        /// row 5, FilterStack in row 6 and obActionMenu in row 9, all in column 1. Changing an
        /// array's length shifts what those indexes point at.
        /// </summary>
        double[] dbArrMainGridCol = { 20, 10, 20 };
        double[] dbArrMainGridColUnit = { 0, 3, 0 };
        double[] dbArrMainGridRow = { 20, 32, 0, 0, 0, 24, 18, 0, 20, 20 };
        double[] dbArrMainGridRowUnit = { 0, 1, 0, 0, 0, 1, 1, 0, 1, 1 };

        /// <summary>
        /// Two column sizes for AddScheduleImageGrid. Its visibility follows the parent status rule
        /// applied in DesignScheduleListUI and again in RefreshScheduleList.
        /// </summary>
        double[] dbArrAddScheduleImageGridCol = { 24, 10 };
        double[] dbArrAddScheduleImageGridColUnit = { 1, 3 };

        /// <summary>
        /// Three columns for ScheduleListGrid, with obSchedulesGridView in column 1. Only columns
        /// are defined, so ScheduleListGrid_Loaded finds no row definitions and uses a header
        /// height of 0.
        /// </summary>
        double[] dbArrScheduleListGridCol = { 0, 10, 0 };
        double[] dbArrScheduleListGridUnit = { 0, 3, 3 };

        /// <summary>
        /// One value used twice in DesignScheduleListUI, giving AddNewScheduleGrid a single column
        /// and a single row that hold the add form.
        /// </summary>
        double[] dbArrAddNewScheduleGrid = { 10 };
        double[] dbArrAddNewScheduleGridUnit = { 3 };

        /// <summary>
        /// Fixed 550-wide host below the Type/Group borders. obTypesVisualPanel is added here while
        /// a filter list is open and removed when it closes.
        /// </summary>
        public Grid TypeFilterGrid;
        public StackPanel AddScheduleImageStack1;
        public Border TypeFilterBd;
        public Border GroupFilterBd;
        public Button TypeFilterBtn;
        public Button GroupFilterBtn;
        /// <summary>
        /// A single list panel shared by the Type and Group filters. Its Tag is "Type", "Group" or
        /// "" and records which list is open. The click handlers compare against it to decide
        /// whether a click opens, switches or closes the list.
        /// </summary>
        public VisualPanelList obTypesVisualPanel;

        /// <summary>
        /// Add form hosted in AddNewScheduleGrid; its inner obEditSchedule is shown, hidden and
        /// reset together with that grid.
        /// </summary>
        public Add_Schedule obAdd_Schedule;
        public SchedulesGridView obSchedulesGridView;
        /// <summary>
        /// Action menu in MainGrid row 9; DisplayVisualPanel fills it from the current selection
        /// and shows or collapses it.
        /// </summary>
        public ActionMenu obActionMenu;

        TelmeRel.Library.CommonFunction obCommonFun;

        /// <summary>
        /// Constructor options. isTopAddRequiedActivity and isRequiredCount decide whether
        /// AddScheduleBtn and ScheduleCountTxt join MonthAddWrap. isInPageDisable moves progress
        /// display from evtProgress to DisableGrid. isDateAtCenter centers the month bar and the
        /// filter links.
        /// </summary>
        private bool isTopAddRequiedActivity = true;
        private bool isOnDateAddRequired = true;
        private bool isWhiteBackground = false;
        private bool isInPageDisable = false;
        private bool isDateAtCenter = false;
        /// <summary>
        /// Selects the fetch path in DisplayScheduleOfServer. True calls
        /// GetSchedulesListFromServerUsingAssistant; false calls GetSchedulesListFromServer with
        /// the current GetInternetValue result.
        /// </summary>
        private bool isCalApisUsingAssistant = true;
        private bool isRequiredCount = false;

        /// <summary>
        /// Raised by ViewSchedule with the Activity as sender; the EventArgs is null for viewing
        /// and a new EventArgs for editing.
        /// </summary>
        public event EventHandler evtView;
        /// <summary>
        /// Raised from the load's background thread, not the UI thread, after a direct fetch
        /// returns true.
        /// </summary>
        public event EventHandler evtDisplayScheduleList;
        /// <summary>
        /// Raised with a boxed bool as sender: true when a load starts and false when it ends. Only
        /// raised when isInPageDisable is false.
        /// </summary>
        public event EventHandler evtProgress;

        private ClsQueueLogic obQueueLogic;
        private AssistantLogic obAssistantLogic;

        /// <summary>
        /// Item size written by GetScheduleHeightWidth; the height is always 1.4 times the width.
        /// </summary>
        private double dbScheduleItemWidth;
        private double dbScheduleItemHeight;

        /// <summary>
        /// Rows whose checkbox is checked, in the order they were checked. View and Edit act on
        /// element 0, and the delete thread consumes the list from the front until it is empty.
        /// </summary>
        List<ScheduleDetails> lstSelectedSchedule = new List<ScheduleDetails>();
        /// <summary>
        /// Held by each DisplayScheduleOfServer worker for its whole load, so overlapping loads run
        /// one after another and do not interleave row rebuilds.
        /// </summary>
        object obLock = new object();

        #endregion

        #region Constructor

        /// <summary>
        /// Order matters here. The queue event is subscribed before the first load. The UI must
        /// exist before UpdateAllText and UpdateStyleScheduleList touch its controls.
        /// UpdateStyleScheduleList must follow DesignScheduleListUI so its font weights replace
        /// those set while building. The first load then fills this control's own combos.
        /// </summary>
        public SchedulesListUC(ClsQueueLogic obQueueLogic,AssistantLogic obAssistantLogic, TelmeRel.CustomControl.Schedules.Library.Logic.SchedulesLogic obSchedulesLogic, bool isTopAddRequiedActivity, bool isOnDateAddRequired,bool isWhiteBackground, bool isInPageDisable, bool isDateAtCenter, bool isCalApisUsingAssistant, bool isRequiredCount)
        {
            InitializeComponent();
            obCommonFun = TelmeRel.Library.CommonFunction.GetInstance();
            this.obQueueLogic = obQueueLogic;
            this.obAssistantLogic = obAssistantLogic;
            this.obSchedulesLogic = obSchedulesLogic;
            this.isOnDateAddRequired = isOnDateAddRequired;
            // Copies the add-on-date option into the logic object; ShowAddButton later overwrites
            // the same field.
            obSchedulesLogic.isOnDateClickAdd = isOnDateAddRequired;
            this.isTopAddRequiedActivity = isTopAddRequiedActivity;
            this.isInPageDisable = isInPageDisable;
            this.isWhiteBackground = isWhiteBackground;
            this.isDateAtCenter = isDateAtCenter;
            this.isCalApisUsingAssistant = isCalApisUsingAssistant;
            this.isRequiredCount = isRequiredCount;
            SubscrideQueueEvent();
            DesignScheduleListUI();
            UpdateAllText();
            UpdateStyleScheduleList();
            // Static flag shared by every instance. While it is true, MonthCmb_SelectionChanged
            // and YearCmb_SelectionChanged do nothing even when attached, so selection changes
            // during the first load start no further loads.
            TelmeRel.CustomControl.Schedules.Library.Logic.SchedulesLogic.blStartUp = true;
            // First load: blUpdateMonthYearCmb is true, and this control's combos are passed as
            // the ones the logic may fill.
            DisplayScheduleOfServer(true, this.MonthCmb, this.YearCmb,this);
        }
        #endregion

        #region UIElemnt

        /// <summary>
        /// Creates every element in code. BaseGrid, from the XAML part, ends up holding two
        /// children in the same cell. MainDockPanel stacks MainStack (containing MainGrid) above
        /// ScheduleListGrid, and AddNewScheduleGrid sits over it, so the add form covers the list
        /// when visible. Any exception stops the build partway and is shown only when
        /// blDisplayException is set.
        /// </summary>
        private void DesignScheduleListUI()
        {
            try
            {
                MainDockPanel = new DockPanel();
                ScheduleListScroll = new ScrollViewer();
                ScheduleListScroll.Margin = new Thickness(0, 10, 0, 0);
                ScheduleListScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                ScheduleListScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                
                MainStack = new StackPanel();
                MainStack.Orientation = Orientation.Vertical;
                // Background follows isWhiteBackground; the same choice is repeated for
                // AddNewScheduleGrid so the overlay matches.
                MainStack.Background = (this.isWhiteBackground == false) ? TelmeRel.Library.StyleLibrary.Instance().scbAppBGColor : TelmeRel.Library.StyleLibrary.Instance().scbWhiteColor;

                ScheduleListMainStack = new StackPanel();
                ScheduleListMainStack.Orientation = Orientation.Vertical;
                ScheduleListMainStack.Margin = new Thickness(0, 10, 0, 10);

                MonthYearStack = new StackPanel();
                MonthYearStack.Orientation = Orientation.Horizontal;
                MonthYearStack.Margin = new Thickness(0, 0, 0, 10);
                // Stays collapsed until a load reports success: blStatus in
                // DisplayScheduleOfServer, or a non-empty reply in HandleResponse.
                MonthYearStack.Visibility = Visibility.Collapsed;

                FilterStack = new WrapPanel();
                FilterStack.Orientation = Orientation.Horizontal;
                FilterStack.Margin = new Thickness(0, 10, 0, 10);

                MonthAddWrap = new WrapPanel();
                MonthAddWrap.Orientation = Orientation.Horizontal;
                Grid.SetColumn(MonthAddWrap, 1);
                Grid.SetRow(MonthAddWrap, 1);
                // Centering applies to both the month bar and the filter links, and further down
                // it also sets MainGrid's first row to 10.
                if (isDateAtCenter)
                {
                    this.MonthAddWrap.HorizontalAlignment = HorizontalAlignment.Center;
                }
                if (isDateAtCenter)
                { 
                    this.FilterStack.HorizontalAlignment = HorizontalAlignment.Center;
                }
                Grid.SetColumn(FilterStack, 1);
                Grid.SetRow(FilterStack, 6);

                AddScheduleImageStack = new StackPanel();
                AddScheduleImageStack.Orientation = Orientation.Horizontal;

                AddScheduleImageStack1 = new StackPanel();
                Grid.SetColumn(AddScheduleImageStack1, 1);
                Grid.SetRow(AddScheduleImageStack1, 5);
                AddScheduleImageStack1.Orientation = Orientation.Vertical;
                
                MainGrid = new Grid();
                // The boolean argument selects columns (true) or rows (false) for the same target
                // grid.
                obCommonFun.AddRowCol(dbArrMainGridCol, dbArrMainGridColUnit, true, MainGrid, 0);
                obCommonFun.AddRowCol(dbArrMainGridRow, dbArrMainGridRowUnit, false, MainGrid, 0);
                if (isDateAtCenter)
                {
                    // Replaces the height AddRowCol gave row 0 with 10 device-independent pixels
                    // when the date bar is centered.
                    MainGrid.RowDefinitions[0].Height = new GridLength(10);
                }

                ScheduleListGrid = new Grid();
                obCommonFun.AddRowCol(dbArrScheduleListGridCol, dbArrScheduleListGridUnit, true, ScheduleListGrid, 0);

                AddScheduleImageGrid = new Grid();
                obCommonFun.AddRowCol(dbArrAddScheduleImageGridCol, dbArrAddScheduleImageGridColUnit, true, AddScheduleImageGrid, 0);
                // The add grid is shown only when the parent status is exactly "Active" or
                // "Draft"; RefreshScheduleList applies the same test again later.
                if (obSchedulesLogic.strParentStatus == "Active" || obSchedulesLogic.strParentStatus == "Draft")
                {
                    AddScheduleImageGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    AddScheduleImageGrid.Visibility = Visibility.Collapsed;
                }
                
                AddNewScheduleGrid = new Grid();
                obCommonFun.AddRowCol(dbArrAddNewScheduleGrid, dbArrAddNewScheduleGridUnit, true, AddNewScheduleGrid, 0);
                obCommonFun.AddRowCol(dbArrAddNewScheduleGrid, dbArrAddNewScheduleGridUnit, false, AddNewScheduleGrid, 0);
                AddNewScheduleGrid.Background = (this.isWhiteBackground == false) ? TelmeRel.Library.StyleLibrary.Instance().scbAppBGColor : TelmeRel.Library.StyleLibrary.Instance().scbWhiteColor;
                // Hidden until AddScheduleBtn_Click toggles it open; submit, back and HideForm
                // collapse it again.
                AddNewScheduleGrid.Visibility = Visibility.Collapsed;

                TitleTxt = new TextBlock();
                TitleTxt.TextWrapping = TextWrapping.Wrap;
                TitleTxt.Padding = new Thickness(0);
                TitleTxt.Margin = new Thickness(0, 0, 10, 0);

                TextTxt = new TextBlock();
                obCommonFun.DisplayPageText(this.TextTxt, "", 0);
                Grid.SetColumn(TextTxt, 1);
                Grid.SetRow(TextTxt, 2);
                
                ScheduleCountTxt = new TextBlock();
                ScheduleCountTxt.Padding = new Thickness(0);
                Grid.SetColumn(ScheduleCountTxt, 2);
                ScheduleCountTxt.VerticalAlignment = VerticalAlignment.Center;
                ScheduleCountTxt.HorizontalAlignment = HorizontalAlignment.Left;

                AddScheduleImg = new Image();
                // The image file name is resolved by CommonFunction.ChangeImage.
                obCommonFun.ChangeImage("plus.png", AddScheduleImg);
                RenderOptions.SetBitmapScalingMode(AddScheduleImg, BitmapScalingMode.HighQuality);
                AddScheduleImg.Cursor = System.Windows.Input.Cursors.Hand;
                AddScheduleImg.Margin = new Thickness(0);

                AddScheduleBtn = new Button();
                AddScheduleBtn.Content = AddScheduleImg;
                AddScheduleBtn.Background = TelmeRel.Library.StyleLibrary.Instance().scbTransprent;
                AddScheduleBtn.BorderBrush = TelmeRel.Library.StyleLibrary.Instance().scbTransprent;
                AddScheduleBtn.BorderThickness = new Thickness(0);
                AddScheduleBtn.Padding = new Thickness(0);
                AddScheduleBtn.Width = 24;
                AddScheduleBtn.Height = 24;
                AddScheduleBtn.HorizontalAlignment = HorizontalAlignment.Left;
                // The click toggles the add form rather than always opening it.
                AddScheduleBtn.Click += new RoutedEventHandler(AddScheduleBtn_Click);
                AddScheduleBtn.Margin = new Thickness(5, 0, 0, 10);

                obAdd_Schedule = new Add_Schedule();
                // Back reuses the toggle. The form is open at that moment, so the toggle closes
                // and resets it. Submit goes to the same handler the day rows use for their own
                // submits.
                obAdd_Schedule.evtBack += new EventHandler(ObAdd_Schedule_evtBack);
                obAdd_Schedule.evtSubmit += new EventHandler(ObEditSchedule_evtSubmit);
                // The inner editor shares the logic object so its saves work on the same lists.
                obAdd_Schedule.obEditSchedule.obSchedulesLogic = obSchedulesLogic;

                obActionMenu = new ActionMenu();
                obActionMenu.evtSelected += new EventHandler(ObActionVisualPanl_evtSelected);
                Grid.SetColumn(obActionMenu, 1);
                Grid.SetRow(obActionMenu, 9);
                obActionMenu.Visibility = Visibility.Collapsed;

                obSchedulesGridView = new SchedulesGridView();
                // Scrolling the list closes any open Type or Group list.
                obSchedulesGridView.evtScrollChanged += new EventHandler(ObSchedulesGridView_evtScrollChanged);
                Grid.SetColumn(obSchedulesGridView, 1);
                Grid.SetRow(obSchedulesGridView, 1);
                
                PrevMonthImg = new Image();
                PrevMonthImg.Height = 24;
                PrevMonthImg.Width = 24;
                obCommonFun.ChangeImage("prev.png", PrevMonthImg);
                PrevMonthImg.Cursor = System.Windows.Input.Cursors.Hand;
                // The arrows only change combo indexes; the combo handlers do the reloading.
                PrevMonthImg.MouseLeftButtonDown += new MouseButtonEventHandler(PrevMonthImg_MouseLeftButtonDown);
                RenderOptions.SetBitmapScalingMode(PrevMonthImg, BitmapScalingMode.HighQuality);
                PrevMonthImg.Margin = new Thickness(0, 0, 5, 0);

                NextMonthImg = new Image();
                NextMonthImg.Height = 24;
                NextMonthImg.Width = 24;
                NextMonthImg.Cursor = System.Windows.Input.Cursors.Hand;
                NextMonthImg.MouseLeftButtonDown += new MouseButtonEventHandler(NextMonthImg_MouseLeftButtonDown);
                obCommonFun.ChangeImage("next.png", NextMonthImg);
                RenderOptions.SetBitmapScalingMode(NextMonthImg, BitmapScalingMode.HighQuality);

                MonthCmb = new ComboBox();
                MonthCmb.Margin = new Thickness(0,0,5,0);
                // These handlers are detached at the start of every load and reattached at its
                // end, so index changes made during a load start no other load.
                MonthCmb.SelectionChanged += new SelectionChangedEventHandler(MonthCmb_SelectionChanged);

                YearCmb = new ComboBox();
                YearCmb.Margin = new Thickness(0, 0, 5, 0);
                YearCmb.SelectionChanged += new SelectionChangedEventHandler(YearCmb_SelectionChanged);

                MonthYearStack.Children.Add(PrevMonthImg);
                MonthYearStack.Children.Add(MonthCmb);
                MonthYearStack.Children.Add(YearCmb);
                MonthYearStack.Children.Add(NextMonthImg);

                AllTxt = new TextBlock();
                AllTxt.Text = "All";
                AllTxt.Margin = new Thickness(0, 0, 10, 0);
                AllTxt.Cursor = Cursors.Hand;
                // This bold weight is replaced by UpdateStyleScheduleList, which makes
                // ScheduledTxt the bold link to match the initial strFilter.
                AllTxt.FontWeight = FontWeights.Bold;
                AllTxt.MouseLeftButtonDown += new MouseButtonEventHandler(AllTxt_MouseLeftButtonDown);

                ScheduledTxt = new TextBlock();
                ScheduledTxt.Text = "Scheduled";
                ScheduledTxt.Margin = new Thickness(0, 0, 10, 10);
                ScheduledTxt.Cursor = Cursors.Hand;
                ScheduledTxt.MouseLeftButtonDown += new MouseButtonEventHandler(ScheduledTxt_MouseLeftButtonDown);
                
                CompleteTxt = new TextBlock();
                CompleteTxt.Text = "Complete";
                CompleteTxt.Margin = new Thickness(0, 0, 10, 0);
                CompleteTxt.Cursor = Cursors.Hand;
                CompleteTxt.MouseLeftButtonDown += new MouseButtonEventHandler(CompleteTxt_MouseLeftButtonDown);

                OutstandingTxt = new TextBlock();
                OutstandingTxt.Cursor = Cursors.Hand;
                OutstandingTxt.Text = "Outstanding";
                OutstandingTxt.Margin = new Thickness(0, 0, 10, 0);
                OutstandingTxt.MouseLeftButtonDown += new MouseButtonEventHandler(OutstandingTxt_MouseLeftButtonDown);

                DraftTxt = new TextBlock();
                DraftTxt.Cursor = Cursors.Hand;
                DraftTxt.Text = "Draft";
                DraftTxt.Margin = new Thickness(0, 0, 10, 0);
                DraftTxt.MouseLeftButtonDown += new MouseButtonEventHandler(DraftTxt_MouseLeftButtonDown);


                // Link order in the bar. HandleFilters shows or hides All, Scheduled, Complete and
                // Outstanding per month but never changes Draft.
                FilterStack.Children.Add(AllTxt);
                FilterStack.Children.Add(ScheduledTxt);
                FilterStack.Children.Add(CompleteTxt);
                FilterStack.Children.Add(OutstandingTxt);
                FilterStack.Children.Add(DraftTxt);

                TypeFilterBd = new Border();
                TypeFilterBd.BorderThickness = TelmeRel.Library.StyleLibrary.Instance().DiaBdThickness;
                TypeFilterBd.BorderBrush = TelmeRel.Library.StyleLibrary.Instance().scbGray;
                TypeFilterBd.Margin = new Thickness(20, 0, 0, 0);
                TypeFilterBd.Cursor = System.Windows.Input.Cursors.Hand;
                // Both filter borders start collapsed; their buttons open the shared list panel.
                TypeFilterBd.Visibility = Visibility.Collapsed;

                TypeFilterGrid = new Grid();
                TypeFilterGrid.Width = 550;
                TypeFilterGrid.HorizontalAlignment = HorizontalAlignment.Left;

                TypeFilterBtn = new Button();
                TypeFilterBtn.Content = "Type";
                // "none" matches the id of the None entry the click handlers insert at the top of
                // each list.
                TypeFilterBtn.Tag = "none";
                TypeFilterBtn.Click += new RoutedEventHandler(TypeFilterBtn_Click);
                TypeFilterBtn.Width = 100;
                TypeFilterBtn.Height = 30;
                TypeFilterBtn.Padding = new Thickness(3);
                TypeFilterBtn.BorderBrush = TelmeRel.Library.StyleLibrary.Instance().scbTransprent;
                TypeFilterBtn.Background = TelmeRel.Library.StyleLibrary.Instance().scbTransprent;
                TypeFilterBtn.BorderThickness = new Thickness(0);
                TypeFilterBtn.Cursor = System.Windows.Input.Cursors.Hand;
                TypeFilterBd.Child = TypeFilterBtn;

                GroupFilterBd = new Border();
                GroupFilterBd.BorderThickness = TelmeRel.Library.StyleLibrary.Instance().DiaBdThickness;
                GroupFilterBd.BorderBrush = TelmeRel.Library.StyleLibrary.Instance().scbGray;
                GroupFilterBd.Margin = new Thickness(20, 0, 0, 0);
                GroupFilterBd.Cursor = System.Windows.Input.Cursors.Hand;
                GroupFilterBd.Visibility = Visibility.Collapsed;

                GroupFilterBtn = new Button();
                GroupFilterBtn.Content = "Group";
                GroupFilterBtn.Tag = "none";
                GroupFilterBtn.Click += new RoutedEventHandler(GroupFilterBtn_Click);
                GroupFilterBtn.Width = 100;
                GroupFilterBtn.Height = 30;
                GroupFilterBtn.Padding = new Thickness(3);
                GroupFilterBtn.BorderBrush = TelmeRel.Library.StyleLibrary.Instance().scbTransprent;
                GroupFilterBtn.Background = TelmeRel.Library.StyleLibrary.Instance().scbTransprent;
                GroupFilterBtn.BorderThickness = new Thickness(0);
                GroupFilterBtn.Cursor = System.Windows.Input.Cursors.Hand;
                GroupFilterBd.Child = GroupFilterBtn;

                AddScheduleImageStack.Children.Add(TypeFilterBd);
                AddScheduleImageStack.Children.Add(GroupFilterBd);
                // Vertical stack: the filter border row on top, then TypeFilterGrid, so an opened
                // list appears below the buttons.
                AddScheduleImageStack1.Children.Add(AddScheduleImageStack);
                AddScheduleImageStack1.Children.Add(TypeFilterGrid);

                ScheduleListGrid.Children.Add(obSchedulesGridView);


                MonthAddWrap.Children.Add(MonthYearStack);
                // These children are added only when their options are set. ShowAddButton later
                // changes the button's visibility, which has a visible effect only if the button
                // was added here.
                if(this.isTopAddRequiedActivity)
                    MonthAddWrap.Children.Add(AddScheduleBtn);
                if(this.isRequiredCount)
                    MonthAddWrap.Children.Add(ScheduleCountTxt);

                MainGrid.Children.Add(TextTxt);
                MainGrid.Children.Add(MonthAddWrap);
                MainGrid.Children.Add(AddScheduleImageStack1);
                MainGrid.Children.Add(FilterStack);
                MainGrid.Children.Add(obActionMenu);

                MainStack.Children.Add(MainGrid);
                DockPanel.SetDock(MainStack, Dock.Top);
                // Both are docked top, but DockPanel's default LastChildFill makes
                // ScheduleListGrid, the last child, take the remaining space.
                DockPanel.SetDock(ScheduleListGrid,Dock.Top);
                MainDockPanel.Children.Add(MainStack);
                MainDockPanel.Children.Add(ScheduleListGrid);
                AddNewScheduleGrid.Children.Add(obAdd_Schedule);

                // Same cell and no row or column set, so the add form grid overlays the dock panel
                // when visible.
                BaseGrid.Children.Add(MainDockPanel);
                BaseGrid.Children.Add(AddNewScheduleGrid);
                // Creates the shared list panel last; it has no parent until a filter button adds
                // it to TypeFilterGrid.
                CreateVisualPanel();
            }
            catch (Exception ex)
            {
                
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "");
            }
        }

        /// <summary>
        /// Writes the logic's isOnDateClickAdd flag together with the button visibility so the two
        /// stay in step.
        /// </summary>
        public void ShowAddButton(bool isVisible) 
        {
            try
            {
                obSchedulesLogic.isOnDateClickAdd = isVisible;
                if (isVisible)
                {
                    AddScheduleBtn.Visibility = Visibility.Visible;
                }
                else {
                    AddScheduleBtn.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex) 
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Closes the filter list with the same three steps every close path uses: remove the panel
        /// from TypeFilterGrid, collapse it and clear its Tag.
        /// </summary>
        private void ObSchedulesGridView_evtScrollChanged(object sender, EventArgs e)
        {
            try
            {
                RemoveVisualPanelFromGrid();
                obTypesVisualPanel.Visibility = Visibility.Collapsed;
                obTypesVisualPanel.Tag = "";
            }
            catch (Exception ex) 
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion

        #region VisualPanel

        /// <summary>
        /// Tag starts as "" so the click handlers' Tag.ToString() has a value before any list has
        /// been opened.
        /// </summary>
        private void CreateVisualPanel()
        {
            try
            {
                obTypesVisualPanel = new VisualPanelList();
                obTypesVisualPanel.Margin = new Thickness(0, 10, 0, 0);
                obTypesVisualPanel.evtSelected += new EventHandler(ObTypesVisualPanel_evtSelected);
                Grid.SetColumnSpan(obTypesVisualPanel, 2);
                Grid.SetRow(obTypesVisualPanel, 1);

                obTypesVisualPanel.Tag = "";
            }
            catch (Exception ex) 
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        #endregion

        #region Visual panel Events

        /// <summary>
        /// The sender is the chosen VisualPanelData, and the panel's Tag says which filter it
        /// belongs to. The button caption and Tag take the chosen name and id, the id goes to
        /// strActivtyTypeId or strGroupFilterId, and a reload runs without updating the combos.
        /// Picking None stores the id "none". Any other Tag value only closes the list.
        /// </summary>
        private void ObTypesVisualPanel_evtSelected(object sender, EventArgs e)
        {
            try
            {
                VisualPanelData vpd = (VisualPanelData)sender;
                switch (obTypesVisualPanel.Tag.ToString())
                {
                    case "Type":
                        TypeFilterBtn.Content = vpd.strName;
                        TypeFilterBtn.Tag = vpd.strId;
                        obSchedulesLogic.strActivtyTypeId = vpd.strId;
                        DisplayScheduleOfServer(false, null, null,this);
                        break;
                    case "Group":
                        GroupFilterBtn.Content = vpd.strName;
                        GroupFilterBtn.Tag = vpd.strId;
                        obSchedulesLogic.strGroupFilterId = vpd.strId;
                        DisplayScheduleOfServer(false, null, null,this);
                        break;
                }
                RemoveVisualPanelFromGrid();
                obTypesVisualPanel.Visibility = Visibility.Collapsed;
                obTypesVisualPanel.Tag = "";
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "ObCountryLanguageVisualPanel_evtSelected");
            }
        }

        /// <summary>
        /// Removes the panel only if it is currently a child and swallows any error, so every close
        /// path can call it freely.
        /// </summary>
        private void RemoveVisualPanelFromGrid()
        {
            try
            {
                if (TypeFilterGrid.Children.Contains(obTypesVisualPanel)) TypeFilterGrid.Children.Remove(obTypesVisualPanel);
            }
            catch { }
        }

        /// <summary>
        /// Makes the shared panel visible and renders the given list with app style values; callers
        /// add the panel to TypeFilterGrid afterwards.
        /// </summary>
        public void DisplayTypeList(List<VisualPanelData> lstData)
        {
            try
            {
                TelmeRel.Library.StyleLibrary obSytleLibrary = TelmeRel.Library.StyleLibrary.Instance();
                obTypesVisualPanel.Visibility = Visibility.Visible;
                obTypesVisualPanel.DisplayVisualPanel(lstData, obSytleLibrary.scbAppColor, obSytleLibrary.scbWhiteColor, obSytleLibrary.scbAppColor, obSytleLibrary.DiaBdThickness, obSytleLibrary.DiaBdThickness, obSytleLibrary.ffApp, obSytleLibrary.dbMetaFontSize, obSytleLibrary.dbCounterFontSize, obSytleLibrary.dbContentFontSize,75, 48, 30, 36, 5, 248, false, false, true, false, "Search", "", false, true, true, 0, 0, false, false, false, false, null, null, null, null, null, false, true, false, false, null, null, null);
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "DisplayFilterList");
            }
        }

        /// <summary>
        /// Three cases, decided by the panel's Tag. If a Type list is already open, it closes.
        /// Otherwise, with a non-empty lstTypeVD, the list is rebuilt with a None entry first and
        /// shown; with a null or empty list, any open list closes. Clicking Type while the Group
        /// list is open switches straight to the Type list, because Tag is "Group".
        /// </summary>
        private void TypeFilterBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (obTypesVisualPanel.Tag.ToString() != "Type")
                {
                    if (obSchedulesLogic.lstTypeVD != null && obSchedulesLogic.lstTypeVD.Count > 0)
                    {
                        // A copy is built so inserting None leaves the logic object's own list
                        // unchanged.
                        List<VisualPanelData> lstVPD = new List<VisualPanelData>();
                        lstVPD.AddRange(obSchedulesLogic.lstTypeVD);
                        lstVPD.Insert(0, new VisualPanelData() { strId = "none", strName = "None", strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + "type.png" });
                        // Removed before being added again: a WPF element can have only one
                        // parent, and adding the same child a second time throws.
                        RemoveVisualPanelFromGrid();
                        DisplayTypeList(lstVPD);
                        obTypesVisualPanel.Tag = "Type";
                        TypeFilterGrid.Children.Add(obTypesVisualPanel);
                    }
                    else
                    {
                        RemoveVisualPanelFromGrid();
                        obTypesVisualPanel.Visibility = Visibility.Collapsed;
                        obTypesVisualPanel.Tag = "";
                    }    
                }
                else
                { 
                    RemoveVisualPanelFromGrid();
                    obTypesVisualPanel.Visibility = Visibility.Collapsed;
                    obTypesVisualPanel.Tag = "";
                }
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "StatusValTb_MouseLeftButtonDown");
            }
        }

        /// <summary>
        /// Same three-way toggle as TypeFilterBtn_Click, using lstGroupVD, the group image and Tag
        /// "Group".
        /// </summary>
        private void GroupFilterBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (obTypesVisualPanel.Tag.ToString() != "Group")
                {
                    if (obSchedulesLogic.lstGroupVD != null && obSchedulesLogic.lstGroupVD.Count > 0)
                    {
                        List<VisualPanelData> lstVPD = new List<VisualPanelData>();
                        lstVPD.AddRange(obSchedulesLogic.lstGroupVD);
                        lstVPD.Insert(0, new VisualPanelData() { strId = "none", strName = "None", strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + "group.png" });
                        RemoveVisualPanelFromGrid();
                        DisplayTypeList(lstVPD);
                        obTypesVisualPanel.Tag = "Group";
                        TypeFilterGrid.Children.Add(obTypesVisualPanel);
                    }
                    else
                    {
                        RemoveVisualPanelFromGrid();
                        obTypesVisualPanel.Visibility = Visibility.Collapsed;
                        obTypesVisualPanel.Tag = "";
                    }    
                }
                else
                {
                    RemoveVisualPanelFromGrid();
                    obTypesVisualPanel.Visibility = Visibility.Collapsed;
                    obTypesVisualPanel.Tag = "";
                }
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "StatusValTb_MouseLeftButtonDown");
            }
        }

        #endregion


        #region Filter Events

        /// <summary>
        /// Resets the links to fit the selected month compared with today. Current month: All,
        /// Scheduled and Complete are shown, Outstanding only after the 1st, and Scheduled is
        /// selected. Earlier month: Scheduled is hidden and All is selected. Later month:
        /// Outstanding is hidden and Scheduled is selected. strFilter is set to the selected link
        /// so the next load matches the bold text; Draft is left as it is.
        /// </summary>
        private void HandleFilters(ComboBox MonthCmb,ComboBox YearCmb)
        {
            try
            {
                int intNewMonth = obSchedulesLogic.GetSelectedMonth(MonthCmb);
                int intNewYear = obSchedulesLogic.GetSelectedYear(YearCmb);
                
                int intCurMonth = DateTime.Now.Month;
                int intCurYear = DateTime.Now.Year;
                int day = DateTime.Now.Day;

                if (intNewMonth == intCurMonth && intNewYear == intCurYear)
                {
                    AllTxt.Visibility = Visibility.Visible;
                    ScheduledTxt.Visibility = Visibility.Visible;
                    CompleteTxt.Visibility = Visibility.Visible;
                    // On the 1st there are no earlier days this month; AddBlankSchedule would
                    // build no rows for "outstanding" because its last day would be 0.
                    if (day > 1)
                        OutstandingTxt.Visibility = Visibility.Visible;
                    else
                        OutstandingTxt.Visibility = Visibility.Collapsed;

                    AllTxt.FontWeight = FontWeights.Normal;
                    ScheduledTxt.FontWeight = FontWeights.Bold;
                    OutstandingTxt.FontWeight = FontWeights.Normal;
                    CompleteTxt.FontWeight = FontWeights.Normal;
                    DraftTxt.FontWeight = FontWeights.Normal;
                    strFilter = "scheduled";

                }
                else if (intNewYear < intCurYear || (intNewYear == intCurYear && (intNewMonth < intCurMonth)))
                {

                    // Reached for a year before this one, or for this year with an earlier month.
                    // Past months have no "scheduled" view here.
                    AllTxt.Visibility = Visibility.Visible;
                    ScheduledTxt.Visibility = Visibility.Collapsed;
                    CompleteTxt.Visibility = Visibility.Visible;
                    OutstandingTxt.Visibility = Visibility.Visible;

                    AllTxt.FontWeight = FontWeights.Bold;
                    ScheduledTxt.FontWeight = FontWeights.Normal;
                    OutstandingTxt.FontWeight = FontWeights.Normal;
                    CompleteTxt.FontWeight = FontWeights.Normal;
                    DraftTxt.FontWeight = FontWeights.Normal;
                    strFilter = "all";
                }
                else if (intNewYear > intCurYear || (intNewYear == intCurYear && (intNewMonth > intCurMonth)))
                {
                    AllTxt.Visibility = Visibility.Visible;
                    ScheduledTxt.Visibility = Visibility.Visible;
                    CompleteTxt.Visibility = Visibility.Visible;
                    OutstandingTxt.Visibility = Visibility.Collapsed;

                    AllTxt.FontWeight = FontWeights.Normal;
                    ScheduledTxt.FontWeight = FontWeights.Bold;
                    OutstandingTxt.FontWeight = FontWeights.Normal;
                    CompleteTxt.FontWeight = FontWeights.Normal;
                    DraftTxt.FontWeight = FontWeights.Normal;
                    strFilter = "scheduled";
                }
            }
            catch (Exception ex) 
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Ignored while the static blStartUp flag is true. Otherwise the link state is recomputed
        /// before the reload, so strFilter matches the new month.
        /// </summary>
        private void MonthCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (TelmeRel.CustomControl.Schedules.Library.Logic.SchedulesLogic.blStartUp == false)
                {
                    HandleFilters(MonthCmb, YearCmb);
                    DisplayScheduleOfServer(false, null, null,this);
                }
            }
            catch (Exception ex) 
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// A new year resets the month to index 0. If the month was not already 0, that change
        /// fires MonthCmb_SelectionChanged, which reloads. Only when it is already 0 does this
        /// handler reload itself, so one year change gives one reload.
        /// </summary>
        private void YearCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (TelmeRel.CustomControl.Schedules.Library.Logic.SchedulesLogic.blStartUp == false)
                {
                    if (this.MonthCmb.SelectedIndex != 0)
                        this.MonthCmb.SelectedIndex = 0;
                    else
                    {
                        HandleFilters(MonthCmb, YearCmb);
                        DisplayScheduleOfServer(false, null, null,this);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Steps back one month by index. At month index 0 it moves to the previous year entry and
        /// month index 11, taking the combo as 12 entries. The year change fires
        /// YearCmb_SelectionChanged; the month is still 0, so it starts a load, which detaches both
        /// handlers at once. Setting index 11 therefore starts no second load, and the load's
        /// dispatcher read runs after this handler returns, so it sees index 11. At the first year
        /// entry and first month nothing changes.
        /// </summary>
        private void PrevMonthImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int seletedMonth = this.MonthCmb.SelectedIndex;
                
                if (seletedMonth > 0)
                {
                    this.MonthCmb.SelectedIndex = seletedMonth - 1;
                }
                else {
                    int selectedYear = YearCmb.SelectedIndex;
                    if (selectedYear > 0)
                    {
                        YearCmb.SelectedIndex = selectedYear - 1;
                        this.MonthCmb.SelectedIndex = 11;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Steps forward one month. At month index 11 with a later year entry, the year change
        /// fires YearCmb_SelectionChanged; because the month is 11, it sets the month to 0, and
        /// that month change performs the one reload. The following assignment of 0 then changes
        /// nothing. At the last year entry and month 11 nothing happens.
        /// </summary>
        private void NextMonthImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int seletedMonth = this.MonthCmb.SelectedIndex;
                if (seletedMonth < 11)
                {
                    this.MonthCmb.SelectedIndex = seletedMonth + 1;
                }
                else
                {
                    int selectedYear = YearCmb.SelectedIndex;
                    if (selectedYear < YearCmb.Items.Count - 1)
                    {
                        YearCmb.SelectedIndex = selectedYear + 1;
                        this.MonthCmb.SelectedIndex =0;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
      
        /// <summary>
        /// Draft gets rows for every day of the month, because AddBlankSchedule narrows the day
        /// range only for "scheduled" and "outstanding".
        /// </summary>
        private void DraftTxt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                strFilter = "draft";
                DraftTxt.FontWeight = FontWeights.Bold;
                AllTxt.FontWeight = FontWeights.Normal;
                ScheduledTxt.FontWeight = FontWeights.Normal;
                CompleteTxt.FontWeight = FontWeights.Normal;
                OutstandingTxt.FontWeight = FontWeights.Normal;
                DisplayScheduleOfServer(false, null, null,this);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Outstanding: in the current month only days before today get rows; in any other month
        /// every day does.
        /// </summary>
        private void OutstandingTxt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                strFilter = "outstanding";
                OutstandingTxt.FontWeight = FontWeights.Bold;
                AllTxt.FontWeight = FontWeights.Normal;
                ScheduledTxt.FontWeight = FontWeights.Normal;
                CompleteTxt.FontWeight = FontWeights.Normal;
                DraftTxt.FontWeight = FontWeights.Normal;
                DisplayScheduleOfServer(false, null, null, this);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Complete: rows for every day of the month, with "complete" sent to the fetch as the
        /// filter.
        /// </summary>
        private void CompleteTxt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                strFilter = "complete";
                OutstandingTxt.FontWeight = FontWeights.Normal;
                AllTxt.FontWeight = FontWeights.Normal;
                ScheduledTxt.FontWeight = FontWeights.Normal;
                CompleteTxt.FontWeight = FontWeights.Bold;
                DraftTxt.FontWeight = FontWeights.Normal;
                DisplayScheduleOfServer(false, null, null,this);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Scheduled: in the current month rows start at today; in any other month every day gets a
        /// row.
        /// </summary>
        private void ScheduledTxt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                strFilter = "scheduled";
                OutstandingTxt.FontWeight = FontWeights.Normal;
                AllTxt.FontWeight = FontWeights.Normal;
                ScheduledTxt.FontWeight = FontWeights.Bold;
                CompleteTxt.FontWeight = FontWeights.Normal;
                DraftTxt.FontWeight = FontWeights.Normal;
                DisplayScheduleOfServer(false, null, null,this);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// All: every day of the month gets a row, and the fetch receives "all".
        /// </summary>
        private void AllTxt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                strFilter = "all";
                OutstandingTxt.FontWeight = FontWeights.Normal;
                AllTxt.FontWeight = FontWeights.Bold;
                ScheduledTxt.FontWeight = FontWeights.Normal;
                CompleteTxt.FontWeight = FontWeights.Normal;
                DraftTxt.FontWeight = FontWeights.Normal;
                DisplayScheduleOfServer(false, null, null,this);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion

        #region Add/Edit Events

        /// <summary>
        /// Passing nulls is fine because AddScheduleBtn_Click does not use its arguments.
        /// </summary>
        private void ObAdd_Schedule_evtBack(object sender, EventArgs e)
        {
            AddScheduleBtn_Click(null,null);
        }

        /// <summary>
        /// Starts a new 500 ms DispatcherTimer on each visibility change. Its tick stops that timer
        /// and recomputes the list height, so the heights are read half a second after the change
        /// rather than while it is happening.
        /// </summary>
        private void ObEditSchedule_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                System.Windows.Threading.DispatcherTimer obDtrTimer = new System.Windows.Threading.DispatcherTimer();
                obDtrTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                obDtrTimer.Tick += ObDtrTimer_Tick;
                obDtrTimer.Start();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        
        private void ObDtrTimer_Tick(object sender, EventArgs e)
        {
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            ScheduleListGrid_Loaded(null, null);
        }
        /// <summary>
        /// Sizes the list to fill the main window below the header area. Example: window
        /// ActualHeight 900 and MainGrid ActualHeight 200, with no list rows, give 900 - (0 + 200 +
        /// 165) = 535 for SetHeight. Errors, such as a missing main window, are only logged.
        /// </summary>
        public void ScheduleListGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                double headerHeight = ScheduleListGrid.RowDefinitions.Count > 0 ? ScheduleListGrid.RowDefinitions[0].ActualHeight : 0;
                double newHeight = Application.Current.MainWindow.ActualHeight- (headerHeight + MainGrid.ActualHeight+165);
                obSchedulesGridView.SetHeight(newHeight);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Takes 65% of the main window width and tries width/4 - 50, then width/3 - 50, then
        /// width/2 - 50, keeping the first result at or above 251, 201 or 176 respectively;
        /// otherwise it uses width - 50. Example: a 1600 window gives 1040; 1040/4 - 50 = 210 is
        /// under 251, and 1040/3 - 50 ≈ 296.7 passes. The width is then about 296.7 and the height
        /// about 415.3.
        /// </summary>
        private void GetScheduleHeightWidth()
        {
            try
            {
                double totalWidth = Application.Current.MainWindow.ActualWidth * 0.65;
                dbScheduleItemWidth = (totalWidth / 4) - 50;
                if (dbScheduleItemWidth < 251)
                {
                    dbScheduleItemWidth = (totalWidth / 3) - 50;
                    if (dbScheduleItemWidth < 201)
                    {
                        dbScheduleItemWidth = (totalWidth / 2) - 50;
                        if (dbScheduleItemWidth < 176)
                        {
                            dbScheduleItemWidth = totalWidth - 50;
                        }
                    }
                }
                dbScheduleItemHeight = dbScheduleItemWidth * 1.4;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        #endregion

        #region VisualPanel

        /// <summary>
        /// Builds the action menu for the selection. Count 1: Back, then View, Edit and Delete when
        /// the activity's queue status fits connectivity, plus Download only for live activities.
        /// Count above 1: Back, plus Delete on the same test. Count 0: an empty list, which hides
        /// the menu, shows AddScheduleBtn and clears the static blSelection flag. obSchedule must
        /// be non-null whenever the count is 1 or more.
        /// </summary>
        private void DisplayVisualPanel(int intCount, TelmeRel.CustomControl.Schedules.Library.Activity obSchedule = null)
        {
            try
            {
                List<VisualPanelData> lstVisualData = new List<VisualPanelData>();
                if (intCount == 1)
                {
                    lstVisualData.Add(new VisualPanelData()
                    {
                        strId = "Back",
                        strName = "Back",
                        strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + "backarrow.png",
                        strMessageCounter = ""
                    });

                    // Actions appear for a "live" activity while GetInternetValue is non-zero, or
                    // for a "queue" activity while it is zero; any other pairing leaves only Back.
                    bool blNotInqueue = obSchedule.strQueueStatus == "live" && obCommonFun.GetInternetValue() != 0;
                    bool blInqueue = obSchedule.strQueueStatus == "queue" && obCommonFun.GetInternetValue() == 0;
                    if (blNotInqueue || blInqueue)
                    {
                        lstVisualData.Add(new VisualPanelData()
                        {
                            strId = "View",
                            strName = "View",
                            strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + "view.png",
                            strMessageCounter = ""
                        });
                        lstVisualData.Add(new VisualPanelData()
                        {
                            strId = "Edit",
                            strName = "Edit",
                            strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + "editnote.png",
                            strMessageCounter = ""
                        });
                        lstVisualData.Add(new VisualPanelData()
                        {
                            strId = "Delete",
                            strName = "Delete",
                            strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + "deleteoption.png",
                            strMessageCounter = ""
                        });
                        // Download is offered only on the live path, never for a queued activity.
                        if (!blInqueue)
                            lstVisualData.Add(new VisualPanelData()
                            {
                                strId = "Download",
                                strName = "Download",
                                strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + "download.png",
                                strMessageCounter = ""
                            });
                    }
                }
                else if (intCount > 1)
                {
                    lstVisualData.Add(new VisualPanelData()
                    {
                        strId = "Back",
                        strName = "Back",
                        strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + "backarrow.png",
                        strMessageCounter = ""
                    });

                    bool blNotInqueue = obSchedule.strQueueStatus == "live" && obCommonFun.GetInternetValue() != 0;
                    bool blInqueue = obSchedule.strQueueStatus == "queue" && obCommonFun.GetInternetValue() == 0;
                    if (blNotInqueue || blInqueue)
                    {
                        lstVisualData.Add(new VisualPanelData()
                        {
                            strId = "Delete",
                            strName = "Delete",
                            strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + "deleteoption.png",
                            strMessageCounter = ""
                        });
                    }
                }


                // Back is added for every count of 1 or more, so the list is empty only for a
                // count of 0 or below.
                if (lstVisualData.Count > 0)
                {
                    TelmeRel.CustomControl.Schedules.Library.Logic.SchedulesLogic.blSelection = true;
                    AddScheduleBtn.Visibility = Visibility.Collapsed;
                    obActionMenu.Visibility = Visibility.Visible;
                    obActionMenu.ActionWrap.Visibility = Visibility.Visible;
                    obActionMenu.DisplayActionMenu(lstVisualData);
                }
                else
                {
                    TelmeRel.CustomControl.Schedules.Library.Logic.SchedulesLogic.blSelection = false;
                    AddScheduleBtn.Visibility = Visibility.Visible;
                    obActionMenu.Visibility = Visibility.Collapsed;
                    obActionMenu.ActionWrap.Visibility = Visibility.Collapsed;
                    obActionMenu.DisplayActionMenu(lstVisualData);
                }
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "DisplayVisualPanel");
            }
        }

        #endregion

        #region Visual panel Events

        /// <summary>
        /// Handles an action by its id, then always resets the menu to empty and recounts. Back
        /// unselects all selected rows through the grid view. Delete asks for confirmation and, on
        /// Yes, deletes on a background thread. View and Edit take the first selected row, uncheck
        /// it, drop it from the list and raise evtView, with Edit marked by non-null EventArgs.
        /// </summary>
        private void ObActionVisualPanl_evtSelected(object sender, EventArgs e)
        {
            try
            {
                VisualPanelData vpd = (VisualPanelData)sender;
                switch (vpd.strId)
                {
                    case "Back":
                        obSchedulesGridView.UnselectAllSchedules(lstSelectedSchedule);
                        break;
                    case "Delete":
                        // The prompt text comes from CommonStaticData.dicAllTexts under the key
                        // "confirmdeletealert". No leaves the selection untouched.
                        MessageBoxResult obResult = MessageBox.Show(TelmeRel.Library.CommonStaticData.dicAllTexts["confirmdeletealert"], "Schedule", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (obResult == MessageBoxResult.Yes)
                        {
                            System.Threading.Thread obDeleteThread = new System.Threading.Thread(delegate()
                            {
                                try
                                {
                                    // Each pass handles index 0 and removes it only after its
                                    // delete and UI update, so the loop ends once every selected
                                    // row has been handled, whatever each result was. An exception
                                    // ends the loop and is logged, and the remaining rows stay in
                                    // the list.
                                    while (lstSelectedSchedule.Count > 0)
                                    {
                                        ScheduleDetails obScheduleDt2 = lstSelectedSchedule[0];

                                        // Reads the row's Tag on the UI thread, since the row is a
                                        // WPF element owned by that thread.
                                        TelmeRel.CustomControl.Schedules.Library.Activity obSchedule2 =
                                        (TelmeRel.CustomControl.Schedules.Library.Activity)this.Dispatcher.Invoke(new delGetSchedule(GetSchedule), System.Windows.Threading.DispatcherPriority.Normal, new object[] 
                                            {  
                                                obScheduleDt2});

                                        // The delete runs on this worker thread, and obQueueLogic
                                        // is passed along to the logic call.
                                        bool isSuccess = obSchedulesLogic.DeleteScheduleLogic(obSchedule2, obQueueLogic);
                                        // Set after each attempt, whether or not the delete
                                        // succeeded.
                                        TelmeRel.Library.CommonStaticData.blUpdatePin = true;

                                        // Passes the result to the UI thread; on failure the row's
                                        // checkbox is cleared there.
                                        this.Dispatcher.Invoke(new delUpdateUIAfterDelete(UpdateUIAfterDelete), System.Windows.Threading.DispatcherPriority.Normal, new object[] 
                                            {  
                                                  isSuccess,
                                                  obScheduleDt2,
                                                  obSchedule2 });
                                        lstSelectedSchedule.RemoveAt(0);
                                    }
                                }
                                catch (Exception ex) 
                                {
                                    Console.WriteLine(ex.StackTrace);
                                }
                            });
                            // A background thread does not keep the process alive when the
                            // application exits.
                            obDeleteThread.IsBackground = true;
                            obDeleteThread.Start();
                        }
                        break;

                    case "View":
                        // The menu lists View and Edit only when it was built for exactly one
                        // selected row, which is element 0 here.
                        ScheduleDetails obViewSchedule = lstSelectedSchedule[0];
                        if (obViewSchedule != null)
                        {
                            obViewSchedule.SelectScheduleChk.IsChecked = false;
                            lstSelectedSchedule.RemoveAt(0);
                            ViewSchedule((TelmeRel.CustomControl.Schedules.Library.Activity)obViewSchedule.Tag);
                        }
                        break;
                    case "Edit":
                        ScheduleDetails obScheduleDt = lstSelectedSchedule[0];
                        if (obScheduleDt != null)
                        {
                            obScheduleDt.SelectScheduleChk.IsChecked = false;
                            lstSelectedSchedule.RemoveAt(0);
                            ViewSchedule((TelmeRel.CustomControl.Schedules.Library.Activity)obScheduleDt.Tag,true);
                        }
                        break;
                }
                // Whatever action ran, the menu is reset to empty and the add button shown again.
                DisplayVisualPanel(0);
                obSchedulesLogic.UpdateActivitiesCount(ScheduleCountTxt);
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "ObActionVisualPanl_evtSelected");
            }
            
               
        }

        
        /// <summary>
        /// Sets the given row's checkbox to the given state.
        /// </summary>
        private void UpdateSelectedScheduleStatus(ScheduleDetails obScheduleDt2, bool bl)
        {
            try
            {
                obScheduleDt2.SelectScheduleChk.IsChecked = bl;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the row's Tag as an Activity, or null after logging if the cast throws. The
        /// delete thread calls it through the dispatcher.
        /// </summary>
        private TelmeRel.CustomControl.Schedules.Library.Activity GetSchedule(ScheduleDetails obScheduleDt)
        {
            try
            {
                return (TelmeRel.CustomControl.Schedules.Library.Activity)obScheduleDt.Tag;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Only a failed delete changes the UI here: the row's checkbox is cleared.
        /// </summary>
        private void UpdateUIAfterDelete(bool blStatus, ScheduleDetails obScheduleDt, TelmeRel.CustomControl.Schedules.Library.Activity obSchedule)
        {
            try
            {
                if (!blStatus)
                {
                    obScheduleDt.SelectScheduleChk.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Public entry that removes an activity's row through the grid view and then refreshes the
        /// count text.
        /// </summary>
        public void DeleteSchedule(TelmeRel.CustomControl.Schedules.Library.Activity obActivity)
        {
            try
            {
                obSchedulesGridView.DeleteScheduleDetailsObj(obActivity, obSchedulesLogic);
                obSchedulesLogic.UpdateActivitiesCount(ScheduleCountTxt);   
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }


        /// <summary>
        /// Shared submit handler for the add form and every day row. The sender is the Activity; it
        /// is marked with queue operation "add" and handed to AddInQueue. The form is then
        /// collapsed and reset, whether or not it was open.
        /// </summary>
        private void ObEditSchedule_evtSubmit(object sender, EventArgs e)
        {
            try
            {
                TelmeRel.CustomControl.Schedules.Library.Activity obSchedule = 
                    (TelmeRel.CustomControl.Schedules.Library.Activity)sender;
                obSchedule.strQueueOperation = "add";
               obSchedulesLogic.AddInQueue(obSchedule, true);
                AddNewScheduleGrid.Visibility = Visibility.Collapsed;
                obAdd_Schedule.obEditSchedule.BaseGrid.Visibility = Visibility.Collapsed;
                obAdd_Schedule.obEditSchedule.ResetSchedule();
            }
            catch(Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "ObEditSchedule_evtSubmit");
            }
        }

        /// <summary>
        /// Public entry that lets the grid view refresh the row of a changed activity; skipped when
        /// the grid view does not exist.
        /// </summary>
        public void EditSchedule(TelmeRel.CustomControl.Schedules.Library.Activity obActivity)
        {
            try
            {
                if (obSchedulesGridView != null)
                    obSchedulesGridView.EditScheduleDetailsObj(obActivity);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        #endregion

        #region Populate Schedule

        /// <summary>
        /// Starts a load without blocking the UI thread. Progress is shown by evtProgress or
        /// DisableGrid, the combo handlers are detached, and a background worker holds obLock for
        /// the whole load. Inside the worker, UI reads and row rebuilding go through
        /// Dispatcher.Invoke, the fetch runs on the worker, and results go back to the UI. The
        /// finally block signals completion, hides progress, reattaches the handlers and releases
        /// the lock. blUpdateMonthYearCmb, MonthLocCmb and YearLocCmb reach only the direct fetch.
        /// </summary>
        public void DisplayScheduleOfServer(bool blUpdateMonthYearCmb, ComboBox MonthLocCmb, ComboBox YearLocCmb, SchedulesListUC obSchedulesListUC)
        {
            try
            {
                if (!isInPageDisable)
                {
                    if (evtProgress != null)
                        evtProgress(true, null);
                }
                else {
                    DisableGrid.Visibility = Visibility.Visible;
                }

                // Detached on the UI thread before the worker starts. Combo changes made before
                // the worker reads them, or while the combos are being filled, such as by
                // AddMonthYearAccServer, then start no second load.
                MonthCmb.SelectionChanged -= new SelectionChangedEventHandler(MonthCmb_SelectionChanged);
                YearCmb.SelectionChanged -= new SelectionChangedEventHandler(YearCmb_SelectionChanged);
                System.Threading.Thread obThread = new System.Threading.Thread(delegate()
                {
                    bool blStatus = false;
                    // Taken outside the try; the matching Exit is the last step of the finally. A
                    // second load waits here until the first has fully finished.
                    System.Threading.Monitor.Enter(obLock);
                    try
                    {
                        string strMy = "";
                        string strSelectedMonth = "";
                        int intYear = 0;
                        // Synchronous call: the worker waits until the UI thread has read the
                        // selection and rebuilt the blank rows, so the fetch below works on this
                        // month and on the freshly cleared lstSchedules.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                        {
                            try
                            {
                                strMy = obSchedulesLogic.GetSelectedMY(MonthCmb, YearCmb);
                                int intMonth = obSchedulesLogic.GetSelectedMonth(MonthCmb);
                                // Two-digit month text: 3 becomes "03", and 11 stays "11".
                                strSelectedMonth = intMonth < 10 ? "0" + intMonth.ToString() : intMonth.ToString();
                                intYear = obSchedulesLogic.GetSelectedYear(YearCmb);
                                AddBlankSchedule(intYear, intMonth, obSchedulesGridView.Scheduleslstbx, strFilter);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.StackTrace);
                            }
                        }));
                        // isCalApisUsingAssistant decides which fetch path runs.
                        if (!isCalApisUsingAssistant)
                        {
                            int intStatus = obCommonFun.GetInternetValue();
                            // The logic receives the dispatcher and target combos so it can update
                            // them itself. Its return value is the success flag used below and in
                            // the finally.
                            blStatus = obSchedulesLogic.GetSchedulesListFromServer(strMy, strFilter, blUpdateMonthYearCmb, intStatus, strSelectedMonth, intYear, MonthLocCmb, YearLocCmb, this.Dispatcher);
                            // A null lstSchedules skips the UI step. AddBlankSchedule creates the
                            // list when it is null, unless it failed before reaching that step.
                            if (obSchedulesLogic.lstSchedules != null)
                            {
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                                {
                                    try
                                    {
                                        if (blStatus)
                                        {
                                            // Fills the combos with years 2014 through the current
                                            // year plus 5, only when either combo is empty.
                                            if (MonthCmb.Items.Count == 0 || YearCmb.Items.Count == 0)
                                            {
                                                obSchedulesLogic.AddMonthYearAccServer(MonthCmb, YearCmb, 2014, DateTime.Now.Year + 5);
                                            }
                                            MonthYearStack.Visibility = Visibility.Visible;
                                        }
                                        DisplayScheduleList();
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine(ex.StackTrace);
                                    }
                                }));
                            }
                        }
                        else
                        {
                            // On this path blStatus keeps its initial false, so this load neither
                            // shows the month bar nor raises evtDisplayScheduleList.
                            obSchedulesLogic.GetSchedulesListFromServerUsingAssistant(strMy, strFilter, blUpdateMonthYearCmb, strSelectedMonth, intYear);
                            if (obSchedulesLogic.lstSchedules != null)
                            {
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                                {
                                    try
                                    {
                                        if (blStatus)
                                        {
                                            if (MonthCmb.Items.Count == 0 || YearCmb.Items.Count == 0)
                                            {
                                                obSchedulesLogic.AddMonthYearAccServer(MonthCmb, YearCmb, 2014, DateTime.Now.Year + 5);
                                            }
                                            MonthYearStack.Visibility = Visibility.Visible;
                                        }
                                        DisplayScheduleList();
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine(ex.StackTrace);
                                    }
                                }));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                    finally
                    {
                        try
                        {
                            // Runs on the worker thread, so subscribers that touch WPF elements
                            // must marshal to the UI thread themselves.
                            if (blStatus && evtDisplayScheduleList != null)
                            {
                                evtDisplayScheduleList(null, null);
                            }
                            if (!isInPageDisable)
                            {
                                if (evtProgress != null)
                                    evtProgress(false, null);
                            }
                            else
                            {
                                // DisableGrid belongs to the UI thread, so hiding it goes through
                                // the dispatcher.
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                                {
                                    if (DisableGrid != null)
                                        DisableGrid.Visibility = Visibility.Collapsed;
                                }));
                            }
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    // Removing before adding leaves exactly one subscription of
                                    // each handler, since removing a handler that is not attached
                                    // does nothing.
                                    MonthCmb.SelectionChanged -= new SelectionChangedEventHandler(MonthCmb_SelectionChanged);
                                    YearCmb.SelectionChanged -= new SelectionChangedEventHandler(YearCmb_SelectionChanged);
                                    MonthCmb.SelectionChanged += new SelectionChangedEventHandler(MonthCmb_SelectionChanged);
                                    YearCmb.SelectionChanged += new SelectionChangedEventHandler(YearCmb_SelectionChanged);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.StackTrace);
                                }
                            }));
                        }
                        catch(Exception ex)
                        {
                            Console.WriteLine(ex.StackTrace);
                        }
                        
                        // Any failure in the steps above is caught by the inner try, so the lock
                        // is released on every path that reaches the finally.
                        System.Threading.Monitor.Exit(obLock); 
                    }
                });
                obThread.IsBackground = true;
                obThread.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles a reply string from the assistant path, mirroring the worker of
        /// DisplayScheduleOfServer. The combo handlers are detached, the selection is read and
        /// blank rows rebuilt on the UI thread, the reply is parsed by
        /// SchedulesLogic.HandleResponse, then rows are filled. Dispatcher.Invoke runs inline on
        /// the UI thread and blocks any other calling thread, so either may call this. It does not
        /// take obLock.
        /// </summary>
        public void HandleResponse(string strResult, AssistantData obAssistantData)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        MonthCmb.SelectionChanged -= new SelectionChangedEventHandler(MonthCmb_SelectionChanged);
                        YearCmb.SelectionChanged -= new SelectionChangedEventHandler(YearCmb_SelectionChanged);
                    }
                    catch (Exception ex) 
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                }));
                string strMy = "";
                string strSelectedMonth = "";
                int intYear = 0;
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                {
                    try
                    {
                        strMy = obSchedulesLogic.GetSelectedMY(MonthCmb, YearCmb);
                        int intMonth = obSchedulesLogic.GetSelectedMonth(MonthCmb);
                        strSelectedMonth = intMonth < 10 ? "0" + intMonth.ToString() : intMonth.ToString();
                        intYear = obSchedulesLogic.GetSelectedYear(YearCmb);
                        AddBlankSchedule(intYear, intMonth, obSchedulesGridView.Scheduleslstbx, strFilter);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                }));
                // Reads the flag from the request's nonParameters without regard to case, so
                // "True" and "true" both give true. If the lookup throws or the value is null, the
                // outer catch logs it, and the finally still reattaches the handlers.
                bool blUpdateMonthYearCmb = obAssistantData.nonParameters["blUpdateMonthYearCmb"].ToLower() == "true";
                obSchedulesLogic.HandleResponse(strResult, blUpdateMonthYearCmb, MonthCmb, YearCmb, intYear, strSelectedMonth, this.Dispatcher);
                if (obSchedulesLogic.lstSchedules != null)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                    {
                        try
                        {
                            // A non-empty reply counts as success here, taking the role blStatus
                            // plays in DisplayScheduleOfServer.
                            if (!String.IsNullOrEmpty(strResult))
                            {
                                if (MonthCmb.Items.Count == 0 || YearCmb.Items.Count == 0)
                                {
                                    obSchedulesLogic.AddMonthYearAccServer(MonthCmb, YearCmb, 2014, DateTime.Now.Year + 5);
                                }
                                MonthYearStack.Visibility = Visibility.Visible;
                            }
                            DisplayScheduleList();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.StackTrace);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            finally 
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        MonthCmb.SelectionChanged -= new SelectionChangedEventHandler(MonthCmb_SelectionChanged);
                        YearCmb.SelectionChanged -= new SelectionChangedEventHandler(YearCmb_SelectionChanged);
                        MonthCmb.SelectionChanged += new SelectionChangedEventHandler(MonthCmb_SelectionChanged);
                        YearCmb.SelectionChanged += new SelectionChangedEventHandler(YearCmb_SelectionChanged);
                    }
                    catch (Exception ex) 
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                }));
            }
            
        }

        /// <summary>
        /// Fills the day rows from lstSchedules and then refreshes ScheduleCountTxt through the
        /// logic.
        /// </summary>
        private void DisplayScheduleList()
        {
            try
            {

                DisplaySchedule(obSchedulesLogic.lstSchedules);
                obSchedulesLogic.UpdateActivitiesCount(ScheduleCountTxt);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Days with no activities are skipped, so their rows stay as AddBlankSchedule built them.
        /// </summary>
        private void DisplaySchedule(List<TelmeRel.CustomControl.Schedules.Library.schedule> lstSchedulePer)
        {
            try
            {
                foreach (TelmeRel.CustomControl.Schedules.Library.schedule obScheduleData in lstSchedulePer)
                {
                    if(obScheduleData.lstDateActivity.Count>0)
                        AddScheduleInDisplayList(obScheduleData);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Searches the list's children in order for the row whose schedule has the same strDate.
        /// On a match it replaces that row's Tag with the new data and refreshes it. With no match,
        /// such as a day outside the range the filter built, nothing is shown. Every child must be
        /// a ScheduleDetails whose Tag is a schedule; otherwise the cast throws, and the error is
        /// shown only when blDisplayException is set.
        /// </summary>
        private void AddScheduleInDisplayList(TelmeRel.CustomControl.Schedules.Library.schedule obScheduleData, bool blAddQueue = false)
        {
            try
            {
                ScheduleDetails obScheduleDt = null;
                for (int intCount = 0; intCount < obSchedulesGridView.Scheduleslstbx.Children.Count; intCount++)
                {
                    ScheduleDetails obItemScheduleDt = (ScheduleDetails)obSchedulesGridView.Scheduleslstbx.Children[intCount];
                    TelmeRel.CustomControl.Schedules.Library.schedule obItemScheduleData = (TelmeRel.CustomControl.Schedules.Library.schedule)obItemScheduleDt.Tag;
                    if (obItemScheduleData.strDate == obScheduleData.strDate)
                    {
                        obScheduleDt = obItemScheduleDt;
                        break;
                    }
                }
                if (obScheduleDt != null)
                {
                    obScheduleDt.Tag = obScheduleData;
                    obScheduleDt.UpdateData(obScheduleData);

                }
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "AddScheduleInDisplayList");
            }
        }
        /// <summary>
        /// Rebuilds one row per day, with a matching empty schedule in lstSchedules in the same
        /// order. In the current month, "scheduled" starts at today and "outstanding" stops at
        /// yesterday; otherwise rows cover the whole month. Example: a 30-day current month on the
        /// 10th gives days 10 to 30 (21 rows) for "scheduled" and days 1 to 9 for "outstanding". On
        /// the 1st, "outstanding" yields no rows.
        /// </summary>
        public void AddBlankSchedule(int intYear, int intMonth, StackPanel Scheduleslstbx, string strLocFilter)
        {
            try
            {
                int intCurMonth = DateTime.Now.Month;
                int intCurYear = DateTime.Now.Year;
                // DateTime.DaysInMonth throws for a month outside 1 to 12. The catch only logs it,
                // and nothing has been cleared at that point.
                int Days = DateTime.DaysInMonth(intYear, intMonth);
                int intStartDay = 1;
                if (intYear == intCurYear && intMonth == intCurMonth)
                {
                    int intDay = DateTime.Now.Day;
                    if (strLocFilter == "scheduled")
                    {
                        intStartDay = intDay;
                    }
                    else if (strLocFilter == "outstanding")
                    {
                        Days = intDay - 1;
                    }
                }
                // The list is cleared in place when it exists, so other holders of the same list
                // instance see the rebuilt days.
                if (obSchedulesLogic.lstSchedules != null)
                    obSchedulesLogic.lstSchedules.Clear();
                else
                    obSchedulesLogic.lstSchedules = new List<TelmeRel.CustomControl.Schedules.Library.schedule>();
                Scheduleslstbx.Children.Clear();
                string strMonth = intMonth < 10 ? "0" + intMonth.ToString() : intMonth.ToString();
                string strDay = "";
                for (int intCount = intStartDay; intCount <= Days; intCount++)
                {
                    ScheduleDetails obScheduleDt = new ScheduleDetails(obSchedulesLogic);
                    strDay = intCount < 10 ? "0" + intCount.ToString() : intCount.ToString();
                    // strDate is the year, "-", a two-digit month, "-" and a two-digit day; month
                    // 3, day 5 gives a string ending "-03-05". AddScheduleInDisplayList and the
                    // queue handler match on this exact text.
                    TelmeRel.CustomControl.Schedules.Library.schedule obScheduleData = new TelmeRel.CustomControl.Schedules.Library.schedule()
                    {
                        lstDateActivity = new List<TelmeRel.CustomControl.Schedules.Library.Activity>(),
                        strDate = intYear.ToString() + "-" + (strMonth) + "-" + (strDay)
                    };

                    obScheduleDt.Margin = new Thickness(20, 0, 0, 5);
                    // DayOfWeek enum names are English, so the first two letters give "Mo", "Tu"
                    // and so on.
                    string strDayTb = new DateTime(intYear, intMonth, intCount).DayOfWeek.ToString().Substring(0, 2);
                    obScheduleDt.DateTb.Text = intCount.ToString();
                    obScheduleDt.DayTb.Text = strDayTb;
                    // Even days use scbColorSchedule1 and odd days scbColorSchedule2, striping the
                    // list.
                    if (intCount % 2 == 0)
                        obScheduleDt.ScheduleBd.Background = TelmeRel.Library.StyleLibrary.Instance().scbColorSchedule1;
                    else
                        obScheduleDt.ScheduleBd.Background = TelmeRel.Library.StyleLibrary.Instance().scbColorSchedule2;

                    obScheduleDt.DayGrid.Background = TelmeRel.Library.StyleLibrary.Instance().scbColorSchedule3;
                    // Each new row is wired for view, submit and selection; the rows from the
                    // previous rebuild were dropped by the Clear above.
                    obScheduleDt.evtView += new EventHandler(ObScheduleDt_evtView);
                    obScheduleDt.evtSubmit += new EventHandler(ObEditSchedule_evtSubmit);
                    obScheduleDt.evtSelection += new EventHandler(ObScheduleDt_evtSelection);
                    Scheduleslstbx.Children.Add(obScheduleDt);
                    // The Tag links the row to its schedule object, which is the same object added
                    // to lstSchedules next.
                    obScheduleDt.Tag = obScheduleData;
                    obSchedulesLogic.lstSchedules.Add(obScheduleData);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// The sender is the Activity; only "live" activities open, and any other status is
        /// ignored.
        /// </summary>
        private void ObScheduleDt_evtView(object sender, EventArgs e)
        {
            try
            {
                TelmeRel.CustomControl.Schedules.Library.Activity obActivity = (TelmeRel.CustomControl.Schedules.Library.Activity)sender;
                if (obActivity.strQueueStatus == "live")
                    ViewSchedule(obActivity);
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "ObScheduleDt_evtView");
            }
        }

        /// <summary>
        /// blEdit chooses the EventArgs passed to evtView: null for view, a new EventArgs for edit.
        /// Nothing happens if there is no subscriber.
        /// </summary>
        private void ViewSchedule(TelmeRel.CustomControl.Schedules.Library.Activity obActivity,bool blEdit=false)
        {
            try
            {
                if(evtView!=null)
                {
                    evtView(obActivity,blEdit==false? null: new EventArgs());
                }

            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "ViewSchedule");
            }
        }

        /// <summary>
        /// The sender is the toggled row: checked adds it to lstSelectedSchedule, unchecked removes
        /// it. The menu is then rebuilt for the new count using the activity from this row's Tag,
        /// so with several rows selected the most recently toggled one decides whether Delete
        /// appears. With nothing left selected, the count text is refreshed and the menu cleared.
        /// </summary>
        private void ObScheduleDt_evtSelection(object sender, EventArgs e)
        {
            try
            {
                ScheduleDetails obScheduleDt = (ScheduleDetails)sender;
                
                TelmeRel.CustomControl.Schedules.Library.Activity obActivity = (TelmeRel.CustomControl.Schedules.Library.Activity)obScheduleDt.Tag;
                if (obScheduleDt != null)
                {
                    if (obScheduleDt.SelectScheduleChk.IsChecked.Value)
                    {
                        lstSelectedSchedule.Add(obScheduleDt);

                    }
                    else
                        lstSelectedSchedule.Remove(obScheduleDt);
                }
                if (lstSelectedSchedule.Count > 0)
                {
                    int intCount = lstSelectedSchedule.Count;
                    DisplayVisualPanel(intCount, obActivity);
                }
                else {
                    obSchedulesLogic.UpdateActivitiesCount(ScheduleCountTxt);
                    DisplayVisualPanel(0);
                }
               
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

        }
        #endregion




        /// <summary>
        /// Toggles the add form by checking its grid's visibility. Both directions call
        /// ResetSchedule, so the form opens empty and keeps no input once closed.
        /// </summary>
        private void AddScheduleBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AddNewScheduleGrid.Visibility != Visibility.Visible)
                {
                    AddNewScheduleGrid.Visibility = Visibility.Visible;
                    obAdd_Schedule.obEditSchedule.BaseGrid.Visibility = Visibility.Visible;
                    obAdd_Schedule.obEditSchedule.ResetSchedule();
                }
                else
                {
                    AddNewScheduleGrid.Visibility = Visibility.Collapsed;
                    obAdd_Schedule.obEditSchedule.BaseGrid.Visibility = Visibility.Collapsed;
                    obAdd_Schedule.obEditSchedule.ResetSchedule();
                }
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "AddScheduleBtn_Click");
            }
        }

        /// <summary>
        /// Closes and resets the add form whatever its state; RefreshScheduleList relies on this.
        /// </summary>
        private void HideForm()
        {
            try
            {
                AddNewScheduleGrid.Visibility = Visibility.Collapsed;
                obAdd_Schedule.obEditSchedule.BaseGrid.Visibility = Visibility.Collapsed;
                obAdd_Schedule.obEditSchedule.ResetSchedule();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        #region Style
        /// <summary>
        /// Sets fixed English captions; DraftTxt keeps the text it was given in
        /// DesignScheduleListUI.
        /// </summary>
        private void UpdateAllText()
        {
            try
            {
                TitleTxt.Text = "My Schedule";
                AddScheduleImg.ToolTip = "Add Schedule";
                ScheduleCountTxt.Text = "No Schedules";
                AllTxt.Text = "All";
                ScheduledTxt.Text = "Scheduled";
                CompleteTxt.Text = "Complete";
                OutstandingTxt.Text = "Outstanding";
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "UpdateAllText");
            }
            
        }

        /// <summary>
        /// Applies fonts and colors from the shared StyleLibrary. Only ScheduledTxt is bold among
        /// the links, matching the initial strFilter of "scheduled".
        /// </summary>
        private void UpdateStyleScheduleList()
        {
            try
            {
                TelmeRel.Library.StyleLibrary obSytleLibrary = TelmeRel.Library.StyleLibrary.Instance();
                TitleTxt.FontFamily = obSytleLibrary.ffApp;
                TitleTxt.FontWeight = obSytleLibrary.fwBold;
                TitleTxt.FontSize = obSytleLibrary.dbTitleFontSize;
                TitleTxt.Foreground = obSytleLibrary.scbTitleTextColor;

                TypeFilterBtn.FontFamily = obSytleLibrary.ffApp;
                TypeFilterBtn.FontWeight = obSytleLibrary.fwNormal;
                TypeFilterBtn.FontSize = obSytleLibrary.dbContentFontSize;
                TypeFilterBtn.Foreground = obSytleLibrary.scbTextColor;

                GroupFilterBtn.FontFamily = obSytleLibrary.ffApp;
                GroupFilterBtn.FontWeight = obSytleLibrary.fwNormal;
                GroupFilterBtn.FontSize = obSytleLibrary.dbContentFontSize;
                GroupFilterBtn.Foreground = obSytleLibrary.scbTextColor;

                ScheduleCountTxt.FontFamily = obSytleLibrary.ffApp;
                ScheduleCountTxt.FontWeight = obSytleLibrary.fwNormal;
                ScheduleCountTxt.FontSize = obSytleLibrary.dbMetaFontSize;
                ScheduleCountTxt.Foreground = obSytleLibrary.scbTextColor;

                AllTxt.FontFamily = obSytleLibrary.ffApp;
                AllTxt.FontWeight = obSytleLibrary.fwNormal;
                AllTxt.FontSize = obSytleLibrary.dbContentFontSize;
                AllTxt.Foreground = obSytleLibrary.scbTextColor;

                ScheduledTxt.FontFamily = obSytleLibrary.ffApp;
                ScheduledTxt.FontWeight = obSytleLibrary.fwBold;
                ScheduledTxt.FontSize = obSytleLibrary.dbContentFontSize;
                ScheduledTxt.Foreground = obSytleLibrary.scbTextColor;

                CompleteTxt.FontFamily = obSytleLibrary.ffApp;
                CompleteTxt.FontWeight = obSytleLibrary.fwNormal;
                CompleteTxt.FontSize = obSytleLibrary.dbContentFontSize;
                CompleteTxt.Foreground = obSytleLibrary.scbTextColor;

                OutstandingTxt.FontFamily = obSytleLibrary.ffApp;
                OutstandingTxt.FontWeight = obSytleLibrary.fwNormal;
                OutstandingTxt.FontSize = obSytleLibrary.dbContentFontSize;
                OutstandingTxt.Foreground = obSytleLibrary.scbTextColor;

                DraftTxt.FontFamily = obSytleLibrary.ffApp;
                DraftTxt.FontWeight = obSytleLibrary.fwNormal;
                DraftTxt.FontSize = obSytleLibrary.dbContentFontSize;
                DraftTxt.Foreground = obSytleLibrary.scbTextColor;

                MonthCmb.FontFamily = obSytleLibrary.ffApp;
                MonthCmb.FontWeight = obSytleLibrary.fwNormal;
                MonthCmb.FontSize = obSytleLibrary.dbContentFontSize;
                MonthCmb.Foreground = obSytleLibrary.scbTextColor;

                YearCmb.FontFamily = obSytleLibrary.ffApp;
                YearCmb.FontWeight = obSytleLibrary.fwNormal;
                YearCmb.FontSize = obSytleLibrary.dbContentFontSize;
                YearCmb.Foreground = obSytleLibrary.scbTextColor;
            }
            catch (Exception ex)
            {
                if (TelmeRel.Library.CommonStaticData.blDisplayException)
                    MessageBox.Show(ex.Message, "UpdateStyleScheduleList");
            }
        }

        #endregion

        /// <summary>
        /// Reacts to the logic's queue message, with the Activity as sender. With null EventArgs it
        /// is a new activity: it is appended to the schedule whose strDate equals its date, and
        /// that row is refreshed. The count updates only if a day matched, so activities outside
        /// the displayed days are not shown. With non-null EventArgs it is a change passed to
        /// EditSchedule.
        /// </summary>
        private void ObScheduleLogic_evtDisplayQueueMessage(object sender, EventArgs e)
        {
            try
            {
                TelmeRel.CustomControl.Schedules.Library.Activity obActivity = (TelmeRel.CustomControl.Schedules.Library.Activity)sender;
                if (e == null)
                {
                    bool isFound = false;
                    foreach (TelmeRel.CustomControl.Schedules.Library.schedule obScheduleData in obSchedulesLogic.lstSchedules)
                    {
                        if (obScheduleData.strDate == obActivity.date)
                        {
                            obScheduleData.lstDateActivity.Add(obActivity);
                            AddScheduleInDisplayList(obScheduleData);
                            isFound = true;
                            break;
                        }
                    }
                    if (isFound)
                    {
                        obSchedulesLogic.UpdateActivitiesCount(ScheduleCountTxt);
                    }
                }
                else
                {
                    this.EditSchedule(obActivity);
                    obSchedulesLogic.UpdateActivitiesCount(ScheduleCountTxt);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Reapplies the Active/Draft rule to AddScheduleImageGrid and closes the add form.
        /// </summary>
        public void RefreshScheduleList()
        {
            try
            {
                if (obSchedulesLogic.strParentStatus == "Active" || obSchedulesLogic.strParentStatus == "Draft")
                {
                    AddScheduleImageGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    AddScheduleImageGrid.Visibility = Visibility.Collapsed;
                }
                HideForm();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        #region Queue
        /// <summary>
        /// Subscribes to the logic's queue message; if that subscription throws, the catch tries
        /// the same subscription once more.
        /// </summary>
        private void SubscrideQueueEvent()
        {
            try
            {
                obSchedulesLogic.evtDisplayQueueMessage += new EventHandler(ObScheduleLogic_evtDisplayQueueMessage);
            }
            catch (Exception)
            {
                obSchedulesLogic.evtDisplayQueueMessage += new EventHandler(ObScheduleLogic_evtDisplayQueueMessage);
            }

        }
        #endregion
    }
}
