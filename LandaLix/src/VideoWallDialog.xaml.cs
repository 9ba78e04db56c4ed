/*
 * Edits a video wall setup, bound to this window as its own DataContext: the display size, a grid
 * of rows and columns, an overlay mode with its card and input indexes, and an inputs count. A
 * WallGridModel preview is built from the display size, the grid and the current area of
 * WallsTabControl. It is rebuilt when a display dimension changes to a value in range or a row or
 * column button is used, and a window resize only rescales it. Each step button moves one value
 * within fixed limits. After closing, the caller can read ModalResult, set by OK and Cancel, or
 * ResolutionChanged, set by the set-resolution button.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LandaLix.Models;
using Size = System.Drawing.Size;

namespace LandaLix
{
	public partial class VideoWallDialog : Window, INotifyPropertyChanged
	{
		private int displayWidth;
		private int displayHeight;
		private List<ResolutionModel> resolutions;
		private ResolutionModel activeResolution;
		private int rowsCount;
		private int columnsCount;
		private bool isOverlayMode;
		private int cbdCardIndex;
		private int cbdInputIndex;
		private int inputsCount;
		private WallGridModel wallModel;
		public event PropertyChangedEventHandler PropertyChanged;
		public void NotifyPropertyChanged([CallerMemberName] string propertyName = "") 
        { 
            if (PropertyChanged != null) 
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); 
        }
		/// <summary>
		/// These limits are kept by the step buttons; the display size boxes are only range-checked
		/// before the preview is rebuilt.
		/// </summary>
		const int MinInputsCount = 2;
		const int MaxInputsCount = 32;
		const int MinResolution = 240;
		const int MaxResolution = 8192;
		const int MinRowsCount = 1;
		const int MaxRowsCount = 8;
		const int MinColumnsCount = 1;
		const int MaxColumnsCount = 8;
		const int MinCBDCardIndex = 0;
		/// <summary>
		/// Set in the constructor from the configured card count, so card indexes run from 0 to
		/// that count minus one; for 4 cards, that is 0 to 3.
		/// </summary>
		int MaxCBDCardIndex;
		int MinCBDInputIndex = 1;
		/// <summary>
		/// The constructor sets this to the inputs count passed in, and later changes to
		/// InputsCount do not move it.
		/// </summary>
		int MaxCBDInputIndex = 1;
		/// <summary>
		/// Each resolution record becomes a ResolutionModel. The active one is the last entry for
		/// which activeResolution.IsTheSameAs returns true, and it stays null if none does.
		/// </summary>
		public VideoWallDialog(IEnumerable<ResolutionData> resolutions, ResolutionModel activeResolution, int rowsCount, int columnsCount, int inputsCount, bool isCBDMode, int cbdCardIndex, int cbdInputIndex)
		{
			this.InitializeComponent();
			MaxCBDCardIndex = Configurator.ConfigurationData.DefaultCBDCardsCount - 1;
			Resolutions = new List<ResolutionModel>();
			foreach(ResolutionData resolutionData in resolutions)
			{
				Resolutions.Add(new ResolutionModel(resolutionData.Width, resolutionData.Height));
				if(activeResolution.IsTheSameAs(Resolutions.Last()))
					ActiveResolution = Resolutions.Last();
			}
			this.RowsCount = rowsCount;
			this.ColumnsCount = columnsCount;
			IsOverlayMode = isCBDMode;
			this.CBDCardIndex = cbdCardIndex;
			this.CBDInputIndex = cbdInputIndex;
			MaxCBDInputIndex = inputsCount;
			this.InputsCount = inputsCount;
			// Set last, so the first binding pass reads the values assigned above.
			this.DataContext = this;
		}
		/// <summary>
		/// The preview is rebuilt only when the new width lies between 240 and 8192, and the height
		/// is used as it stands. For example, typing 1920 with a height of 1080 rebuilds a 1920 by
		/// 1080 preview, while typing 100 keeps the old preview even though DisplayWidth is now
		/// 100.
		/// </summary>
		public int DisplayWidth
        {
            get 
            { 
                return this.displayWidth; 
            }
            set 
            {
                if (this.displayWidth != value)
                { 
                    this.displayWidth = value; 
                    NotifyPropertyChanged();
                    if(this.DisplayWidth >= MinResolution && this.DisplayWidth <= MaxResolution)
                    	this.WallModel = new WallGridModel(
                    		new Size(this.DisplayWidth, this.DisplayHeight), 
                    		this.ColumnsCount, 
							this.RowsCount, 
							this.WallsTabControl.ActualWidth, 
							this.WallsTabControl.ActualHeight, 
							0.9
                    		);
                } 
            }
        }
		/// <summary>
		/// Same rule as DisplayWidth with the roles swapped: only the height is range-checked.
		/// </summary>
		public int DisplayHeight
        {
            get 
            { 
                return this.displayHeight; 
            }
            set 
            {
                if (this.displayHeight != value)
                { 
                    this.displayHeight = value; 
                    NotifyPropertyChanged();
                    if(this.DisplayHeight >= MinResolution && this.DisplayHeight <= MaxResolution)
                    	this.WallModel = new WallGridModel(
                    		new Size(this.DisplayWidth, this.DisplayHeight), 
                    		this.ColumnsCount, 
							this.RowsCount, 
							this.WallsTabControl.ActualWidth, 
							this.WallsTabControl.ActualHeight, 
							0.9
                    		);
                } 
            }
        }
		public List<ResolutionModel> Resolutions
        {
            get 
            { 
                return this.resolutions; 
            }
            set 
            {
                if (this.resolutions != value)
                { 
                    this.resolutions = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		public ResolutionModel ActiveResolution
        {
            get 
            { 
                return this.activeResolution; 
            }
            set 
            {
                if (this.activeResolution != value)
                { 
                    this.activeResolution = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		/// <summary>
		/// Setting RowsCount or ColumnsCount through the setter does not rebuild the preview; the
		/// row and column buttons rebuild it themselves.
		/// </summary>
		public int RowsCount
        {
            get 
            { 
                return this.rowsCount; 
            }
            set 
            {
                if (this.rowsCount != value)
                { 
                    this.rowsCount = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		public int ColumnsCount
        {
            get 
            { 
                return this.columnsCount; 
            }
            set 
            {
                if (this.columnsCount != value)
                { 
                    this.columnsCount = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		public bool IsOverlayMode
        {
            get 
            { 
                return this.isOverlayMode; 
            }
            set 
            {
                if (this.isOverlayMode != value)
                { 
                    this.isOverlayMode = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		public int CBDCardIndex
        {
            get 
            { 
                return this.cbdCardIndex; 
            }
            set 
            {
                if (this.cbdCardIndex != value)
                { 
                    this.cbdCardIndex = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		public int CBDInputIndex
        {
            get 
            { 
                return this.cbdInputIndex; 
            }
            set 
            {
                if (this.cbdInputIndex != value)
                { 
                    this.cbdInputIndex = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		public int InputsCount
        {
            get 
            { 
                return this.inputsCount; 
            }
            set 
            {
                if (this.inputsCount != value)
                { 
                    this.inputsCount = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		public WallGridModel WallModel
        {
            get 
            { 
                return this.wallModel; 
            }
            set 
            {
                if (this.wallModel != value)
                { 
                    this.wallModel = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
        /// <summary>
        /// Set only by OnSetResolutionClick, which closes without touching ModalResult, so the
        /// caller then sees ResolutionChanged true and ModalResult false.
        /// </summary>
        public bool ResolutionChanged{get; private set;}
		public bool ModalResult{get; private set;}
		/// <summary>
		/// Builds the first preview once layout has given WallsTabControl its actual size; before
		/// layout, ActualWidth and ActualHeight are zero.
		/// </summary>
		public void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.WallModel = new WallGridModel(
				new Size(this.DisplayWidth, this.DisplayHeight), 
				this.ColumnsCount, 
				this.RowsCount, 
				this.WallsTabControl.ActualWidth, 
				this.WallsTabControl.ActualHeight, 
				0.9
			);
		}
		/// <summary>
		/// Rescales the existing model to the new area instead of rebuilding it, so the grid
		/// settings are kept. Before the first model is built there is nothing to rescale.
		/// </summary>
		public void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Uses the same 0.9 factor as every model this class builds, so a rescaled preview
			// matches a rebuilt one.
			if(WallModel != null)
				WallModel.Resize(
					this.WallsTabControl.ActualWidth, 
					this.WallsTabControl.ActualHeight, 
					0.9
				);
		}
		public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
        /// <summary>
        /// Steps the count first and then rebuilds, because the new model reads RowsCount; at the
        /// limit of 1, nothing changes.
        /// </summary>
        public void OnDecRowsClick(object sender, RoutedEventArgs e)
        {
        	if(RowsCount > MinRowsCount)
        	{
        		RowsCount--;
        		this.WallModel = new WallGridModel(
	        		new Size(this.DisplayWidth, this.DisplayHeight), 
	        		this.ColumnsCount, 
					this.RowsCount, 
					this.WallsTabControl.ActualWidth, 
					this.WallsTabControl.ActualHeight, 
					0.9
	        		);
        	}
        }
        /// <summary>
        /// Rows go up to 8, and as with the decrease, the count is stepped before the model is
        /// rebuilt.
        /// </summary>
        public void OnIncRowsClick(object sender, RoutedEventArgs e)
        {
        	if(RowsCount < MaxRowsCount)
        	{
        		RowsCount++;
        		this.WallModel = new WallGridModel(
	        		new Size(this.DisplayWidth, this.DisplayHeight), 
	        		this.ColumnsCount, 
					this.RowsCount, 
					this.WallsTabControl.ActualWidth, 
					this.WallsTabControl.ActualHeight, 
					0.9
	        		);
        	}
        }
        /// <summary>
        /// Columns stay between 1 and 8, with the same step-then-rebuild order as for rows.
        /// </summary>
        public void OnDecColumnsClick(object sender, RoutedEventArgs e)
        {
        	if(ColumnsCount > MinColumnsCount)
        	{
        		ColumnsCount--;
        		this.WallModel = new WallGridModel(
	        		new Size(this.DisplayWidth, this.DisplayHeight), 
	        		this.ColumnsCount, 
					this.RowsCount, 
					this.WallsTabControl.ActualWidth, 
					this.WallsTabControl.ActualHeight, 
					0.9
	        		);
        	}
        }
        public void OnIncColumnsClick(object sender, RoutedEventArgs e)
        {
        	if(ColumnsCount < MaxColumnsCount)
        	{
        		ColumnsCount++;
        		this.WallModel = new WallGridModel(
	        		new Size(this.DisplayWidth, this.DisplayHeight), 
	        		this.ColumnsCount, 
					this.RowsCount, 
					this.WallsTabControl.ActualWidth, 
					this.WallsTabControl.ActualHeight, 
					0.9
	        		);
        	}
        }
        /// <summary>
        /// The card index stays between 0 and the configured card count minus one.
        /// </summary>
        public void OnDecCBDCardIndexClick(object sender, RoutedEventArgs e)
        {
        	if(CBDCardIndex > MinCBDCardIndex)
        	{
        		CBDCardIndex--;
        	}
        }
        public void OnIncCBDCardIndexClick(object sender, RoutedEventArgs e)
        {
        	if(CBDCardIndex < MaxCBDCardIndex)
        	{
        		CBDCardIndex++;
        	}
        }
        public void OnDecCBDInputIndexClick(object sender, RoutedEventArgs e)
        {
        	if(CBDInputIndex > MinCBDInputIndex)
        	{
        		CBDInputIndex--;
        	}
        }
        /// <summary>
        /// The input index stays between 1 and the inputs count given to the constructor.
        /// </summary>
        public void OnIncCBDInputIndexClick(object sender, RoutedEventArgs e)
        {
        	if(CBDInputIndex < MaxCBDInputIndex)
        	{
        		CBDInputIndex++;
        	}
        }
        /// <summary>
        /// The inputs count stays between 2 and 32; changing it does not move the upper bound of
        /// the input index.
        /// </summary>
        public void OnIncInputsClick(object sender, RoutedEventArgs e)
        {
        	if(InputsCount < MaxInputsCount)
        	{
        		InputsCount++;
        	}
        }
        public void OnDecInputsClick(object sender, RoutedEventArgs e)
        {
        	if(InputsCount > MinInputsCount)
        	{
        		InputsCount--;
        	}
        }
        /// <summary>
        /// Closes with ResolutionChanged set, a third outcome besides OK and Cancel.
        /// </summary>
        public void OnSetResolutionClick(object sender, RoutedEventArgs e)
        {
			ResolutionChanged = true;
			this.Close();
        }
        /// <summary>
        /// Selects the whole text on focus so that typing replaces the value; the sender must be a
        /// TextBox or the cast throws.
        /// </summary>
        public void OnGotFocus(object sender, RoutedEventArgs e)
        {
        	((TextBox)sender).SelectAll();
        }
        public void OnOkClick(object sender, RoutedEventArgs e)
		{
			this.ModalResult = true;
			this.Close();
		}
		public void OnCancelClick(object sender, RoutedEventArgs e)
		{
			this.ModalResult = false;
			this.Close();
		}
	}
}
