using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Input;

namespace TalroNex
{
    /// <summary>
    /// Interaction logic for ApplicationViewer.xaml
    /// </summary>
    public partial class ApplicationViewer : Window
    {

        #region Constant assignment members

        //Specifies what values are to be taken from the thumbnail properties
        private static readonly int DWM_TNP_VISIBLE = 0x8;
        /// <summary>
        /// These three flags tell DwmUpdateThumbnailProperties which fields of the properties
        /// struct to apply; fields whose flag is not set are ignored.
        /// </summary>
        private static readonly int DWM_TNP_OPACITY = 0x4;
        private static readonly int DWM_TNP_RECTDESTINATION = 0x1;

        //Specifies required header height in order to represent thumbnails correclty      
        private static readonly int HEADER_HEIGHT = 50;

        //Specifies thumbnail margin locally
        private static readonly int THUMB_MARGIN_X = 15;
        /// <summary>
        /// Each thumb slot is THUMB_WIDTH + 2*THUMB_MARGIN_X wide and THUMB_HEIGHT +
        /// 2*THUMB_MARGIN_Y high, so 180 by 140 with these values.
        /// </summary>
        private static readonly int THUMB_MARGIN_Y = 20;

        //Specifies thumbnail size locally. (It is defined a fixed size to create a smooth appearance)
        private static readonly int THUMB_HEIGHT = 100;
        private static readonly int THUMB_WIDTH = 150;

        #endregion

        private double _parentWindowWidth;
        private double _parentWindowHeight;
        private double _parentWindowLeft;
        private double _parentWindowTop;

 
        #region Interop and Winapi members

        /// <summary>
        /// Registers the temporary thumbnail relationships on the system
        /// </summary>
        /// <param name="dest">The Thumbnail container. In our case it is the WPF windows HWND</param>
        /// <param name="src">The source process window (The window that is asked for a thumbnail)</param>
        /// <param name="thumb">The created thumbnail</param>
        /// <returns></returns>
        [DllImport("dwmapi.dll")]
        private static extern int DwmRegisterThumbnail(IntPtr dest, IntPtr src, out IntPtr thumb);


        /// <summary>
        /// Unregisters the created thumbnail relationship on the system. All reference required in the future
        /// should be removed. The thumbnail will cease from existance once it is not referenced.
        /// </summary>
        /// <param name="thumb"></param>
        /// <returns></returns>
        [DllImport("dwmapi.dll")]
        private static extern int DwmUnregisterThumbnail(IntPtr thumb);


        /// <summary>
        /// Queries the size of the target thumbnail
        /// </summary>
        /// <param name="thumb"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        [DllImport("dwmapi.dll")]
        private static extern int DwmQueryThumbnailSourceSize(
            IntPtr thumb,
             out Structs.PSIZE size);


        /// <summary>
        /// Updates the properties of a thumbnail
        /// </summary>
        /// <param name="hThumb"></param>
        /// <param name="props"></param>
        /// <returns></returns>
        [DllImport("dwmapi.dll")]
        private static extern int DwmUpdateThumbnailProperties(IntPtr hThumb, ref Structs.DWM_THUMBNAIL_PROPERTIES props);

        /// <summary>
        /// Win32 API function in order to reach windows metada by class name or window name.
        /// </summary>
        /// <param name="ClassName"></param>
        /// <param name="WindowName"></param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        private static extern int FindWindow(string ClassName, string WindowName);

        /// <summary>
        /// Win32 API function in order to set focus on a window
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(int hWnd);
        #endregion


        /// <summary>
        /// Maps each clickable thumb container to the main window title it was created for, shown
        /// as its label.
        /// </summary>
        private Dictionary<StackPanel, String> windowTitleDictionary = new Dictionary<StackPanel, String>();

        /// <summary>
        /// Maps each thumb container to the window it shows, brought forward when it is picked.
        /// </summary>
        private Dictionary<StackPanel, IntPtr> windowHandleDictionary = new Dictionary<StackPanel, IntPtr>();

        /// <summary>
        /// The registered thumbnails, unregistered when the viewer closes.
        /// </summary>
        private List<IntPtr> thumbnailHandles = new List<IntPtr>();

        #region Constructor

        /// <summary>
        /// Initialize the view
        /// </summary>
        public ApplicationViewer(double width, double height, double left, double top)
        {
            _parentWindowHeight = height;
            _parentWindowWidth = width;

            _parentWindowLeft = left;
            _parentWindowTop = top;

            this.InitializeComponent();
        }

        #endregion


        #region Windows logic and events

        /// <summary>
        /// Registers thumbnails and initializes all ui components
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Retrieving all the processes that own a titled main window
            List<Process> uniqueProcesses = GetProcessList();

            // With a 1000 px wide parent the viewer is 600 px wide, which fits 600 / 180 = 3
            // thumbs per row.
            const double ratio = 0.6;

            // take parent width * 0.6 to get desired proportions
            var desiredWidth = _parentWindowWidth * ratio;

            // calculate the amount of thumbnails on a row.
            // A parent too narrow for one thumb still gets one a row.
            var rowThumbCount = Math.Max(1, (int)(desiredWidth / (THUMB_MARGIN_X * 2 + THUMB_WIDTH)));

            // calculate row count              
            var rowCount = uniqueProcesses.Count / rowThumbCount + 1;

            // calculate desired height
            var desiredHeight = HEADER_HEIGHT + (THUMB_HEIGHT + 2 * THUMB_MARGIN_Y) * rowCount;

            // calculate the left padding needed to center the blocks to mainPanel
            var paddingLeft = (int)(desiredWidth - (rowThumbCount * ((THUMB_WIDTH + THUMB_MARGIN_X * 2)))) / 2;

            Width = desiredWidth;
            // HEADER_HEIGHT is counted twice in total, once in desiredHeight and once here.
            Height = desiredHeight + HEADER_HEIGHT;

            //Center the thumb view over the parent window
            this.Left = _parentWindowLeft + (_parentWindowWidth - this.Width) / 2;
            // Centres the viewer over the parent; a viewer larger than the parent gets a negative
            // offset and extends past it.
            this.Top = _parentWindowTop + (_parentWindowHeight - this.Height) / 2;

            int rowThumbCounter = 0;
            int colThumbCounter = 0;

            //Thumbnail container
            IntPtr thumbnailHandle;

            //Creating a thumb container (row) in order to put thumbs in a row. 
            WrapPanel thumbPanel = CreateRowContainer(paddingLeft);


            foreach (Process process in uniqueProcesses)
            {
                string taskTitle = process.MainWindowTitle;

                IntPtr windowsHandle = process.MainWindowHandle;

                // The DWM thumbnail is drawn onto this window's own HWND, so the handle must
                // exist, which it does by the time Loaded fires.
                IntPtr uiHandle = new WindowInteropHelper(this).Handle;
                // The returned error code is not checked; a failed registration is caught only by
                // the zero-handle test in UpdateThumb.
                DwmRegisterThumbnail(uiHandle, windowsHandle, out thumbnailHandle);
                thumbnailHandles.Add(thumbnailHandle);

                // The container is added even when registration fails, so the clickable slot grid
                // stays aligned with the counters.
                CreateThumbContainer(taskTitle, windowsHandle, thumbPanel);

                UpdateThumb(thumbnailHandle, rowThumbCounter, colThumbCounter, paddingLeft);

                //Draw thumbnails into thumbConatiner rows
                //update counter values
                rowThumbCounter++;

                // Once a row is full, start a new row panel and move the DWM drawing position down
                // one row.
                if (!(rowThumbCounter < rowThumbCount))
                {
                    rowThumbCounter = 0;

                    //Create new thumbprider (container for thumbs)
                    colThumbCounter++;
                    thumbPanel = CreateRowContainer(paddingLeft);
                }
            }
        }

        
        /// <summary>
        /// Calculates the position of thumbnail. Sets the visibility, opacity and destination of thumbnail
        /// </summary>
        /// <param name="thumb"></param>
        /// <param name="xOffsetCounter"></param>
        /// <param name="yOffsetCounter"></param>
        /// <param name="leftMargin"></param>
        private void UpdateThumb(IntPtr thumb, int xOffsetCounter, int yOffsetCounter, int leftMargin)
        {
            // A zero handle means registration failed; nothing is drawn, but the empty slot stays
            // in place.
            if (thumb != IntPtr.Zero)
            {
                Structs.PSIZE thumbSize;
                DwmQueryThumbnailSourceSize(thumb, out thumbSize);

                Structs.DWM_THUMBNAIL_PROPERTIES dskThumbProps = new Structs.DWM_THUMBNAIL_PROPERTIES();

                dskThumbProps.fVisible = true;
                dskThumbProps.dwFlags = DWM_TNP_VISIBLE | DWM_TNP_RECTDESTINATION | DWM_TNP_OPACITY;
                dskThumbProps.opacity = 255;

                // Slot start plus one margin: for column 1 with a 30 px pad, 30 + 150 + 3*15 =
                // 225.
                int calculatedLeft = leftMargin + (xOffsetCounter * THUMB_WIDTH) + ((xOffsetCounter + 1) * 2 - 1) * THUMB_MARGIN_X +
                               CalculateHorizontalOffset(thumbSize);
                // The same slot arithmetic applies vertically, below the header; row 0 starts at
                // 50 + 20 = 70 plus the centring offset.
                int calculatedTop = HEADER_HEIGHT + (yOffsetCounter * THUMB_HEIGHT) + ((yOffsetCounter + 1) * 2 - 1) * THUMB_MARGIN_Y +
                                    CalculateVerticalOffset(thumbSize);
                // The destination is always the full 150x100 box, and the letterbox offset only
                // shifts it.
                int calculatedRight = calculatedLeft + THUMB_WIDTH;
                int calculatedBottom = calculatedTop + THUMB_HEIGHT;

                dskThumbProps.rcDestination = new Structs.Rect(calculatedLeft, calculatedTop, calculatedRight, calculatedBottom);

                DwmUpdateThumbnailProperties(thumb, ref dskThumbProps);
                // Printed even if the update call failed, since its return value is ignored.
                System.Console.WriteLine("Succesfully handled thumbnail stuff");
            }
        }



        /// <summary>
        /// This method calculates the horizontal align deviation by checking the size of the window that thumbnail originates from.
        /// Since the thumbnail size is a fixed amount, it was required to center the thumbnails if thumbnail source ratio is greater than 
        /// thumbnail aspect ratio. Otherwise it would be deformed and visual will be worse off.
        /// </summary>
        /// <param name="thumbSize"></param>
        /// <returns></returns>
        private int CalculateHorizontalOffset(Structs.PSIZE thumbSize)
        {
            int horizontalDeviation = 0;

            // Only tall or square sources are shifted sideways; a 500x1000 source scales to 50 px
            // wide and shifts by (150-50)/2 = 50.
            if (thumbSize.x <= thumbSize.y)
            {
                // A source height of 0 is not guarded and gives infinity here.
                float calcRatio = (float)THUMB_HEIGHT / (float)thumbSize.y;
                int targetWidth = (int)(thumbSize.x * calcRatio);

                horizontalDeviation = (THUMB_WIDTH - targetWidth) / 2;
            }

            return horizontalDeviation;
        }


        /// <summary>
        /// This method calculates the vertical align deviation by checking the size of the window that thumbnail originates from.
        /// Since the thumbnail size is a fixed amount, it was required to center the thumbnails if thumbnail source ratio is greater than 
        /// thumbnail aspect ratio. Otherwise it would be deformed and visual will be worse off.
        /// </summary>
        /// <param name="thumbSize"></param>
        /// <returns></returns>
        private int CalculateVerticalOffset(Structs.PSIZE thumbSize)
        {
            int verticalDeviation = 0;
            // Only wide or square sources are shifted down; a 1600x900 source scales to 84 px high
            // and shifts by (100-84)/2 = 8.
            if (thumbSize.x >= thumbSize.y)
            {
                float calculatedRatio = (float)THUMB_WIDTH / (float)thumbSize.x;
                int targetHeight = (int)(thumbSize.y * calculatedRatio);

                verticalDeviation = (THUMB_HEIGHT - targetHeight) / 2;
            }
            return verticalDeviation;
        }

        /// <summary>
        /// Creates container in order to place thumbnails on a formatted and organized container.
        /// </summary>
        /// <param name="leftMargin"></param>
        /// <returns>Returns created WrapPanel</returns>
        private WrapPanel CreateRowContainer(int leftMargin)
        {
            //Creating a thumb container (row) in order to put thumbs in a row. 
            WrapPanel thumbPanel = new WrapPanel();
            thumbPanel.Orientation = Orientation.Horizontal;
            // The row spans the main container width so the centred thumbs line up with the DWM
            // positions computed with the same padding.
            thumbPanel.Width = mainContainer.Width;
            // Row height must equal the slot height used in UpdateThumb, or the clickable panels
            // drift away from the drawn thumbnails.
            thumbPanel.Height = THUMB_HEIGHT + THUMB_MARGIN_Y*2;
            Thickness margin = thumbPanel.Margin;
            margin.Left = leftMargin;
            thumbPanel.Margin = margin;

            //Adding it to mainContainer panel
            mainContainer.Children.Add(thumbPanel);
            return thumbPanel;
        }


        /// <summary>
        /// Creates container objects for thumbnails. These objects also aceept mouse button events
        /// </summary>
        /// <param name="windowTitle"></param>
        /// <param name="windowHandle"></param>
        /// <param name="rowPanel"></param>
        private void CreateThumbContainer(String windowTitle, IntPtr windowHandle, WrapPanel rowPanel)
        {
            StackPanel panel = new StackPanel();
            panel.Height = THUMB_HEIGHT + THUMB_MARGIN_Y * 2;
            panel.Width = THUMB_WIDTH + THUMB_MARGIN_X * 2;
            panel.Background = new SolidColorBrush(Colors.LightSteelBlue);
            panel.Style = (Style)FindResource("thumbContainerStyle");

            //Event handlers specified for mouse entering button and when mouse left button is released
            panel.MouseEnter += new MouseEventHandler(panel_MouseEnter);
            panel.MouseLeftButtonUp += new MouseButtonEventHandler(panel_MouseLeftButtonUp);

            // Add throws on a duplicate key, but every panel here is new, so repeated titles are
            // allowed.
            windowTitleDictionary.Add(panel, windowTitle);
            windowHandleDictionary.Add(panel, windowHandle);
            rowPanel.Children.Add(panel);
        }

        /// <summary>
        /// When left button is released, set the window of the thumb foreground and close the thumbnail view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void panel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StackPanel panel = (StackPanel)sender;
            // The window is the one the thumb was made for, whatever its title is now.
            int windowHandle = windowHandleDictionary[panel].ToInt32();
            SetForegroundWindow(windowHandle);

            this.Close();
        }

        /// <summary>
        /// When mouse enters the thumb, find the corresponding StackPanel thumb contianer and set its process titile to label. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void panel_MouseEnter(object sender, MouseEventArgs e)
        {
            StackPanel panel = (StackPanel)sender;
            lblTitle.Text = windowTitleDictionary[panel];
        }

        #endregion


        /// <summary>
        /// Releases the thumbnails registered when the viewer was loaded.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            foreach (IntPtr thumbnail in thumbnailHandles)
            {
                DwmUnregisterThumbnail(thumbnail);
            }
        }

        private List<Process> GetProcessList()
        {
            var localAll = Process.GetProcesses().ToList();

            // Keeps only processes with a main window and a title that is not blank; a title is
            // needed both to label the thumb and to find the window again.
            return (localAll.Where(x => (int)x.MainWindowHandle > 0 && x.MainWindowTitle.Trim().Length > 0)).ToList();
        }
    }
}
