/*
 * Builds the window chrome for every window that derives from this class, entirely in code. The
 * constructor assembles a control template: a 35-pixel coloured title bar with close, maximize and
 * minimize buttons and the title text, and below it a row that shows the window's own content. The
 * handlers then act on that template once it is live. Loaded hides the resize buttons for
 * fixed-size windows. StateChanged swaps the maximize icon. The mouse handlers share two flags,
 * lbdown and movelock, so that a press on the title bar followed by movement drags the window once
 * per press.
 */
using MeltaTor;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace CalsaTia.Sources
{
    public class MehrWindow : Window
    {
        public MehrWindow()
        {
            try
            {
                // Events are wired before the template exists; the template's named parts are
                // looked up only later, in the handlers.
                this.Loaded += new RoutedEventHandler(MehrWindow_Loaded);
                StateChanged += Window_StateChanged;
                MouseLeftButtonUp += Window_MouseLeftButtonUp;
                // The base look comes from the WINSTYLE entry. The cast with as yields null if the
                // key is absent, and the window then falls back to no style.
                ResourceDictionary dictWindowStyle = new ResourceDictionary();
                dictWindowStyle.Source = new Uri("Dictionaries/WindowStyle.xaml", UriKind.RelativeOrAbsolute);
                Style = dictWindowStyle["WINSTYLE"] as Style;

                // This dictionary supplies the MENUSTY style shared by all three title-bar
                // buttons.
                ResourceDictionary dictButtonStyle = new ResourceDictionary();
                dictButtonStyle.Source = new Uri("Dictionaries/ButtonStyle.xaml", UriKind.RelativeOrAbsolute);

                ResourceDictionary dictColor = new ResourceDictionary();
                dictColor.Source = new Uri("Dictionaries/Color.xaml", UriKind.RelativeOrAbsolute);

                // Each FrameworkElementFactory is a blueprint, not a control. WPF creates a fresh
                // element from it for every window the template is applied to.
                FrameworkElementFactory Main_Grid = new FrameworkElementFactory(typeof(Grid));

                FrameworkElementFactory Top_Grid = new FrameworkElementFactory(typeof(Grid));
                FrameworkElementFactory imgClose = new FrameworkElementFactory(typeof(Image));
                FrameworkElementFactory imgRestore = new FrameworkElementFactory(typeof(Image));
                FrameworkElementFactory imgMini = new FrameworkElementFactory(typeof(Image));
                FrameworkElementFactory BackBorder = new FrameworkElementFactory(typeof(Border));
                FrameworkElementFactory SonPerBorder = new FrameworkElementFactory(typeof(Border));
                FrameworkElementFactory FirstBorder = new FrameworkElementFactory(typeof(Border));
                FrameworkElementFactory btnClose = new FrameworkElementFactory(typeof(Button));
                FrameworkElementFactory btnMaximize = new FrameworkElementFactory(typeof(Button));
                FrameworkElementFactory btnMini = new FrameworkElementFactory(typeof(Button));
                FrameworkElementFactory textBlock = new FrameworkElementFactory(typeof(TextBlock));
                FrameworkElementFactory rowDef1 = new FrameworkElementFactory(typeof(RowDefinition));
                FrameworkElementFactory rowDef2 = new FrameworkElementFactory(typeof(RowDefinition));
                FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
                FrameworkElementFactory ColumnDef1 = new FrameworkElementFactory(typeof(ColumnDefinition));
                FrameworkElementFactory ColumnDef2 = new FrameworkElementFactory(typeof(ColumnDefinition));
                FrameworkElementFactory ColumnDef3 = new FrameworkElementFactory(typeof(ColumnDefinition));
                FrameworkElementFactory ColumnDef4 = new FrameworkElementFactory(typeof(ColumnDefinition));
                FrameworkElementFactory ColumnDef5 = new FrameworkElementFactory(typeof(ColumnDefinition));

                // Binding to the templated parent keeps the header text in step with the window's
                // Title at all times.
                Binding bindingTitle = new Binding("Title");
                bindingTitle.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);

                textBlock.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
                // The title sits at the right of the bar while Top_Grid, with the buttons, is
                // aligned left, so the two share the bar without overlapping.
                textBlock.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right);
                textBlock.SetValue(TextBlock.MarginProperty, new Thickness(15, 0, 15, 0));
                textBlock.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                textBlock.SetValue(TextBlock.ForegroundProperty, Brushes.WhiteSmoke);
                textBlock.SetValue(TextBlock.TextProperty, bindingTitle);


                imgClose.SetValue(Image.WidthProperty, 15.0);
                imgClose.SetValue(Image.HeightProperty, 15.0);
                // Pack URIs resolve the icons relative to the application's resources, independent
                // of the working directory.
                imgClose.SetValue(Image.SourceProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/../Images/CloseBtn.png", UriKind.Absolute)));
                imgRestore.SetValue(Image.WidthProperty, 15.0);
                imgRestore.SetValue(Image.HeightProperty, 15.0);
                // The name lets Window_StateChanged find this image in the live tree and swap its
                // source.
                imgRestore.SetValue(Image.NameProperty, "imgRestore");
                imgRestore.SetValue(Image.SourceProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/../Images/Maximize.png", UriKind.Absolute)));
                imgMini.SetValue(Image.WidthProperty, 15.0);
                imgMini.SetValue(Image.HeightProperty, 15.0);
                imgMini.SetValue(Image.SourceProperty, new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/../Images/Minimize.png", UriKind.Absolute)));

                // The Content and ContentTemplate bindings make the presenter show whatever the
                // derived window sets as its content, in row 1 under the title bar.
                Binding bindingContent = new Binding("Content");
                bindingContent.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);

                Binding bindingContentTemplate = new Binding("ContentTemplate");
                bindingContentTemplate.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);

                content.SetValue(Grid.RowProperty, 1);
                content.SetValue(ContentPresenter.ContentProperty, bindingContent);
                content.SetValue(ContentPresenter.ContentTemplateProperty, bindingContentTemplate);

                // The buttons occupy columns 0, 2 and 4; columns 1 and 3 are the 12-pixel gaps
                // between them.
                btnClose.SetValue(Grid.ColumnProperty, 0);
                btnClose.SetValue(Button.WidthProperty, 20.0);
                btnClose.SetValue(Button.HeightProperty, 20.0);
                btnClose.SetValue(Button.StyleProperty, dictButtonStyle["MENUSTY"]);
                // The Loaded handler looks these button names up to hide them on fixed-size
                // windows.
                btnClose.SetValue(Button.NameProperty, "btnClose");
                // A handler added on the factory is attached to every button instance created from
                // it, so each window gets its own click wiring.
                btnClose.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(BtnExit_Click));
                btnClose.AppendChild(imgClose);

                btnMaximize.SetValue(Grid.ColumnProperty, 2);
                btnMaximize.SetValue(Button.WidthProperty, 20.0);
                btnMaximize.SetValue(Button.HeightProperty, 20.0);
                btnMaximize.SetValue(Button.StyleProperty, dictButtonStyle["MENUSTY"]);
                btnMaximize.SetValue(Button.NameProperty, "btnMaximize");
                btnMaximize.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(BtnMaximize_Click));
                btnMaximize.AppendChild(imgRestore);

                btnMini.SetValue(Grid.ColumnProperty, 4);
                btnMini.SetValue(Button.WidthProperty, 20.0);
                btnMini.SetValue(Button.HeightProperty, 20.0);
                btnMini.SetValue(Button.StyleProperty, dictButtonStyle["MENUSTY"]);
                btnMini.SetValue(Button.NameProperty, "btnMini");
                btnMini.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(BtnMinimize_Click));
                btnMini.AppendChild(imgMini);

                DropShadowEffect firstShadowEffect = new DropShadowEffect();
                firstShadowEffect.Opacity = 0.5;
                firstShadowEffect.ShadowDepth = 2.0;
                firstShadowEffect.BlurRadius = 12.0;
                firstShadowEffect.RenderingBias = RenderingBias.Quality;

                // Each channel is scaled to 70% and truncated to a byte, giving a darker edge
                // colour; for example, R=200, G=100, B=50 becomes 140, 70, 35. FromRgb always
                // makes the colour fully opaque.
                SolidColorBrush borderBrush = new SolidColorBrush(Color.FromRgb((byte)(App.Settings.AppColorBrush.Color.R * 0.7), (byte)(App.Settings.AppColorBrush.Color.G * 0.7), (byte)(App.Settings.AppColorBrush.Color.B * 0.7)));
                // BackBorder and SonPerBorder span both rows, drawing a two-line outline (app
                // colour, then the darker shade) around the whole window.
                BackBorder.SetValue(Grid.RowSpanProperty, 2);
                BackBorder.SetValue(Border.BorderBrushProperty, App.Settings.AppColorBrush);
                BackBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));

                SonPerBorder.SetValue(Grid.RowSpanProperty, 2);
                SonPerBorder.SetValue(Border.BorderBrushProperty, borderBrush);
                SonPerBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));

                // FirstBorder sets no row, so it sits in row 0 only and forms the title-bar
                // background with its shadow. Its mouse handlers drive dragging and double-click
                // maximize.
                FirstBorder.SetValue(Border.BorderBrushProperty, borderBrush);
                FirstBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
                FirstBorder.SetValue(Border.BackgroundProperty, App.Settings.AppColorBrush);
                FirstBorder.SetValue(Border.EffectProperty, firstShadowEffect);
                FirstBorder.AddHandler(Border.MouseDownEvent, new System.Windows.Input.MouseButtonEventHandler(Border_MouseDown));
                FirstBorder.AddHandler(Border.MouseMoveEvent, new System.Windows.Input.MouseEventHandler(Border_MouseMove));

                // The fixed 35-pixel first row is the title bar; the star row gives all the
                // remaining height to the content.
                rowDef1.SetValue(RowDefinition.HeightProperty, new GridLength(35, GridUnitType.Pixel));
                rowDef2.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));

                ColumnDef1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
                ColumnDef2.SetValue(ColumnDefinition.WidthProperty, new GridLength(12, GridUnitType.Pixel));
                ColumnDef3.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
                ColumnDef4.SetValue(ColumnDefinition.WidthProperty, new GridLength(12, GridUnitType.Pixel));
                ColumnDef5.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));

                // Because Top_Grid is left-aligned rather than stretched, its star columns shrink
                // to fit the buttons instead of sharing the bar width.
                Top_Grid.SetValue(Grid.VerticalAlignmentProperty, VerticalAlignment.Center);
                Top_Grid.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                Top_Grid.SetValue(Grid.MarginProperty, new Thickness(15, 0, 15, 0));

                Top_Grid.AppendChild(ColumnDef1);
                Top_Grid.AppendChild(ColumnDef2);
                Top_Grid.AppendChild(ColumnDef3);
                Top_Grid.AppendChild(ColumnDef4);
                Top_Grid.AppendChild(ColumnDef5);

                Top_Grid.AppendChild(btnClose);
                Top_Grid.AppendChild(btnMaximize);
                Top_Grid.AppendChild(btnMini);

                Binding bindingBack = new Binding("Background");
                bindingBack.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);

                // The grid background follows the window's Background, so derived windows colour
                // their client area in the usual way.
                Main_Grid.SetValue(Grid.BackgroundProperty, bindingBack);
                Main_Grid.AppendChild(rowDef1);
                Main_Grid.AppendChild(rowDef2);
                // Children are appended in z-order. The title text and buttons come after
                // FirstBorder, so they draw on top and take clicks first; the bar handles only
                // presses outside them.
                Main_Grid.AppendChild(BackBorder);
                Main_Grid.AppendChild(SonPerBorder);
                Main_Grid.AppendChild(FirstBorder);
                Main_Grid.AppendChild(Top_Grid);
                Main_Grid.AppendChild(textBlock);
                Main_Grid.AppendChild(content);

                // A Template set locally outranks any Template setter in WINSTYLE, so this chrome
                // wins over the style's.
                ControlTemplate template = new ControlTemplate();
                template.VisualTree = Main_Grid;
                Template = template;
            }
            catch (Exception ex)
            { ErrorHandler.ErrorHandleCustomMessage(ex, "خطای شماره : 695 \n لطفا با پشتیبانی تماس بگیرید."); }
        }
        #region Event Handlers

        /// <summary>
        /// Runs once the template is applied, which is the first point at which the named buttons
        /// exist in the visual tree.
        /// </summary>
        private void MehrWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender != null)
                    if (sender is Window)
                    {
                        Button btnMax = Utils.FindChild<Button>(sender as Window, "btnMaximize");
                        Button btnMini = Utils.FindChild<Button>(sender as Window, "btnMini");
                        // Under NoResize both maximize and minimize are collapsed, leaving only
                        // the close button; every other ResizeMode keeps all three.
                        if (btnMax != null && ResizeMode == ResizeMode.NoResize) btnMax.Visibility = Visibility.Collapsed;
                        if (btnMini != null && ResizeMode == ResizeMode.NoResize) btnMini.Visibility = Visibility.Collapsed;
                    }
            }
            catch (Exception ex)
            { ErrorHandler.ErrorHandle(ex, false); }
        }

        public void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        public void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Toggles only between Normal and Maximized; a Minimized window is left unchanged, and
        /// NoResize windows ignore the click.
        /// </summary>
        public void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (ResizeMode != ResizeMode.NoResize)
            {
                if (WindowState == WindowState.Normal)
                    WindowState = WindowState.Maximized;
                else if (WindowState == WindowState.Maximized)
                    WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Set by a single left press on the title bar, meaning the next mouse move should start a
        /// drag. It is cleared on button release and on maximizing.
        /// </summary>
        bool lbdown;
        /// <summary>
        /// Keeps the maximize button's icon in step with the state, whichever way the state
        /// changed, whether by button, double-click or the system.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                    if (sender is Window)
                    {
                        Image imgMax = Utils.FindChild<Image>(sender as Window, "imgRestore");
                        if (imgMax != null)
                            if (WindowState == WindowState.Maximized)
                            {
                                // The first click of a double-click sets lbdown. Clearing it here
                                // stops the very next mouse move from restoring the window that
                                // was just maximized.
                                lbdown = false;
                                imgMax.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Images\RestoreBtn.png", UriKind.Relative));
                            }
                            else if (WindowState == WindowState.Normal)
                                imgMax.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Images\Maximize.png", UriKind.Relative));
                    }
            }
            catch (Exception ex)
            { ErrorHandler.ErrorHandle(ex, false); }
        }

        /// <summary>
        /// A double-click only ever maximizes; it never restores. A single left press just arms the
        /// drag in lbdown.
        /// </summary>
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (e != null)
                    if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                        if (e.ClickCount == 2)
                        { if (ResizeMode != ResizeMode.NoResize) WindowState = WindowState.Maximized; }
                        else { lbdown = true; }
            }
            catch (Exception ex)
            { ErrorHandler.ErrorHandle(ex, false); }
        }

        /// <summary>
        /// Ensures DragMove starts only once per press. Without it, every MouseMove while lbdown is
        /// set would call DragMove again.
        /// </summary>
        bool movelock;
        private void Border_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (lbdown)
            {
                // Dragging a maximized window first restores it and moves it to the top edge of
                // the screen, so the drag continues from a normal-sized window.
                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Normal;
                    this.Top = 0;
                }
                if (!movelock)
                {
                    movelock = true;
                    // DragMove runs its own loop until the mouse button is released. It throws
                    // InvalidOperationException if the left button is no longer down, which the
                    // empty catch ignores.
                    try { DragMove(); }
                    catch { }

                }

            }
        }

        /// <summary>
        /// Resets both flags so the next press on the title bar can start a new drag.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            lbdown = false;
            movelock = false;
        }

        #endregion Event Handlers
    }
}
