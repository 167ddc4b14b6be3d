/*
 * Drives the position view page: initialization sends a GetState command over the web socket, and
 * HandleBroadcastStream passes the matching object reply to Handle. Handle deserializes it into
 * NavigationGraphicModelDto, updates the bound titles and flags, and raises PaintSurfaceRedraw.
 * The view then runs PaintCommand and the two tendency commands, which draw onto SkiaSharp
 * surfaces from that shared DTO. OnPainting centers the canvas, builds the layers, lets GetScale
 * pick a stepped axis length and pixel scale, then draws each layer in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Pririzo.Web.WebSockets;
using CyveLia.Extensions;
using CyveLia.Service;
using CyveLia.Views.Service;
using static Pririzo.Web.WebSockets.RemoteCommandPaths.PositionView;
using ServerBroadcast = CyveLia.Models.ServerBroadcast;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    /// <summary>
    /// Immutable pair of X and Y scale factors; GetScale passes the same value for both, so the
    /// view scales uniformly.
    /// </summary>
    public struct Scales
    {
        public Scales(double scaleX, double scaleY)
        {
            ScaleX = scaleX;
            ScaleY = scaleY;
        }

        public double ScaleX { get; }
        public double ScaleY { get; }
    }

    public class PositionViewPageVM : ConnectedObservableObject
    {
        public override string PageTitle => "CyveLia.Core.Views.TbmManagementMenu.PositionView".GetStringFromKey();

        /// <summary>
        /// Raised at the end of Handle so the view can repaint, and OnPainting then runs with the
        /// new DTO.
        /// </summary>
        public event Action PaintSurfaceRedraw;
        private double m_lastScale = 1.0;

        private string m_horizontalTendencyTitle;

        public string HorizontalTendencyTitle
        {
            get { return m_horizontalTendencyTitle; }
            set => SetProperty(ref m_horizontalTendencyTitle, value);
        }

        private string m_verticalTendencyTitle;

        public string VerticalTendencyTitle
        {
            get { return m_verticalTendencyTitle; }
            set => SetProperty(ref m_verticalTendencyTitle, value);
        }

        // Parameter needed for UI-Updates
        public string ElapsedTime
        {
            // Returns null until a payload has arrived; Handle raises its change notification
            // after each update.
            get { return m_navigationGraphicModelDto?.ElapsedTimeText; }
        }

        private bool m_isThreePoint;

        public bool IsThreePoint
        {
            get => m_isThreePoint;
            set => SetProperty(ref m_isThreePoint, value);
        }

        public IViewProvider ViewProvider
        {
            get => m_viewProvider;
            set => SetProperty(ref m_viewProvider, value);
        }
        public Graphics Graphics { get; }
        public System.Windows.Input.ICommand PaintCommand { get; }
        public System.Windows.Input.ICommand PaintVerticalTendencyCommand { get; }
        public System.Windows.Input.ICommand PaintHorizontalTendencyCommand { get; }

        /// <summary>
        /// Fractions of the shorter canvas side kept free vertically and horizontally; GetScale
        /// subtracts them before fitting the axis.
        /// </summary>
        private const double MarginY = 0.14;
        private const double MarginX = 0.09;

        /// <summary>
        /// Both axis lengths are reset to MinScaleFactor at the start of every paint, while
        /// m_scaleFactor survives between paints.
        /// </summary>
        private double m_minAxisLength;
        private double m_axisLength;
        private const double Epsilon = 0.00001;
        private IViewProvider m_viewProvider;
        /// <summary>
        /// Must stay ascending: GetAxisLength takes the first match from Find and from FindAll to
        /// get the smallest fitting factor.
        /// </summary>
        private readonly List<int> m_scaleFactors = [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 40, 100, 200, 400, 1000, 2000, 4000, 10000, 20000];
        /// <summary>
        /// Factor chosen in the previous paint; GetAxisLength uses it to bound how far the axis may
        /// shrink.
        /// </summary>
        private int m_scaleFactor = 1;
        private NavigationGraphicModelDto m_navigationGraphicModelDto;
        public NavigationGraphicModelDto NavigationGraphicModelDto
        {
            get => m_navigationGraphicModelDto;
            set
            {
                m_navigationGraphicModelDto = value;
                OnPropertyChanged();
            }
        }

        public PositionViewPageVM(IWebSocketService webSocketService, IViewProvider viewProvider) : base(webSocketService)
        {
            m_viewProvider = viewProvider;
            PaintCommand = new RelayCommand<SKPaintSurfaceEventArgs>(OnPainting);
            PaintHorizontalTendencyCommand = new RelayCommand<SKPaintSurfaceEventArgs>(OnPaintingHorizontalTendency);
            PaintVerticalTendencyCommand = new RelayCommand<SKPaintSurfaceEventArgs>(OnPaintingVerticalTendency);
            Graphics = new Graphics();
        }

        #region implemented abstract members of ObservableObject

        /// <summary>
        /// Only sends the GetState request; the reply arrives later through HandleBroadcastStream,
        /// and until then every paint handler returns early because the DTO is null.
        /// </summary>
        public override async void InitializeViewModel(object param)
        {
            base.InitializeViewModel(param);
            await GetPageState();
        }

        public override void HandleBroadcastStream(ServerBroadcast message)
        {
            // Ignores broadcasts while another view is shown, so this page neither overwrites its
            // state nor triggers redraws then.
            if (ViewProvider.CurrentView?.BindingContext != this) return;

            // Only object payloads for the GetState context are handled, compared without regard
            // to case.
            if (message.Context.Equals(Page1.GetState, StringComparison.OrdinalIgnoreCase) && message.MessageType == Models.MessageType.Object)
            {
                Handle(message.Payload);
            }
        }

        public override void Cleanup()
        {
            // Tells the server that the page is being left.
            m_webSocketService.SendCommand(Page1.Leaving);
        }

        #endregion

        /// <summary>
        /// Draws the horizontal tendency bar with CreateTendencyBar at the surface's pixel size;
        /// nothing is drawn before the first payload.
        /// </summary>
        private void OnPaintingHorizontalTendency(SKPaintSurfaceEventArgs e)
        {
            if (m_navigationGraphicModelDto == null) return;
            var canvas = e.Surface.Canvas;
            var tendencyBarCreator = new CreateTendencyBar(canvas, e.Info.Height, e.Info.Width, m_navigationGraphicModelDto.TendencyHorizontalDataModel, isHorizontal: true);
            tendencyBarCreator.Draw();
        }

        /// <summary>
        /// Same as the horizontal handler, but with the vertical tendency data and isHorizontal set
        /// to false.
        /// </summary>
        private void OnPaintingVerticalTendency(SKPaintSurfaceEventArgs e)
        {
            if (m_navigationGraphicModelDto == null) return;
            var canvas = e.Surface.Canvas;
            var tendencyBarCreator = new CreateTendencyBar(canvas, e.Info.Height, e.Info.Width, m_navigationGraphicModelDto.TendencyVerticalDataModel, isHorizontal: false);
            tendencyBarCreator.Draw();
        }

        private void OnPainting(SKPaintSurfaceEventArgs e)
        {
            if (m_navigationGraphicModelDto == null) return;

            // Resets the scalefactor
            m_axisLength = m_navigationGraphicModelDto.MinScaleFactor;
            // Because the axis length starts each paint at the minimum, GetAxisLength grows it
            // from there or picks a factor below the previous one.
            m_minAxisLength = m_navigationGraphicModelDto.MinScaleFactor;

            var canvas = e.Surface.Canvas;
            // Erases the previous frame before the translate and scale below set up new
            // coordinates.
            canvas.Clear();

            int diameterWidth = e.Info.Width;
            int diameterHeight = e.Info.Height;

            // Graphics needs the pixel size before layers read it for sizes relative to the
            // shorter side, such as text height and the roll bar gap.
            Graphics.SetSize(e.Info.Size);

            // translated coordinates for drawing stuff.
            canvas.Translate(diameterWidth / 2.0f, diameterHeight / 2.0f);

            // List order is drawing order, so later layers paint over earlier ones and the arrow
            // ends on top. Each paint creates fresh layer objects that share this canvas and
            // Graphics.
            var layers = new List<NavigationLayer>
            {
                new LayerAlignmentPreview(this, Graphics, canvas, m_navigationGraphicModelDto),
                new LayerToleranceCircle(this, Graphics, canvas, m_navigationGraphicModelDto),
                new LayerAxis(this, Graphics, canvas, m_navigationGraphicModelDto),
                new LayerAxisUnit(this, Graphics, canvas, m_navigationGraphicModelDto),
                new LayerRollBar(this, Graphics, canvas, m_navigationGraphicModelDto),
                new LayerArrow(this, Graphics, canvas, m_navigationGraphicModelDto)
            };

            // Must run before any Draw: it sets the axis length that layers read through
            // GetAxisLength and updates the Graphics scales.
            float scale = GetScale(layers, diameterWidth, diameterHeight);
            // From here on, layer coordinates are model units around the canvas center, with one
            // unit equal to scale pixels.
            canvas.Scale(scale);

            foreach (var layer in layers)
            {
                // Each layer gets the current rotation angle immediately before it draws.
                layer.UpdateRotationAngle(m_navigationGraphicModelDto.RotationAngle);
                layer.Draw(scale);
            }
        }

        private void Handle(object messagePayload)
        {
            try
            {
                // A payload that is not a JObject, or does not map onto the DTO, ends in an error
                // message and leaves the previous DTO in place.
                var payload = (Newtonsoft.Json.Linq.JObject)messagePayload;
                m_navigationGraphicModelDto = payload.ToObject<NavigationGraphicModelDto>();
            }
            catch (Exception e)
            {
                ShowErrorMessage(e);
                return;
            }

            // Stops before the titles, notifications and redraw when deserialization produced
            // null.
            if (m_navigationGraphicModelDto == null)
                return;

            HorizontalTendencyTitle = m_navigationGraphicModelDto?.TendencyHorizontalDataModel.ValueText + " " + m_navigationGraphicModelDto?.TendencyHorizontalDataModel.NumberFormatting;
            VerticalTendencyTitle = m_navigationGraphicModelDto?.TendencyVerticalDataModel.ValueText + " " + m_navigationGraphicModelDto?.TendencyVerticalDataModel.NumberFormatting;
            // The flag is set only through its property so that bound views are notified.
            IsThreePoint = m_navigationGraphicModelDto.MachineType == (int)NavigationUiMachineType.ThreePoint;
            // NavigationGraphicModelDto and ElapsedTime are raised by hand because the field was
            // written directly; the titles are raised again after their setters.
            OnPropertyChanged(nameof(NavigationGraphicModelDto));
            OnPropertyChanged(nameof(ElapsedTime));
            OnPropertyChanged(nameof(HorizontalTendencyTitle));
            OnPropertyChanged(nameof(VerticalTendencyTitle));

            // Initializes redraw
            PaintSurfaceRedraw?.Invoke();

            // Nach dem Neuzeichnen wird die Anweisung als abgeschlossen betrachtet und das
            // Hinweisfenster für die Benutzeranweisung ausgeblendet
            m_viewProvider.CurrentViewDto = WizardPageDto.EmptyDto;
        }

        private async Task GetPageState()
        {
            await m_webSocketService.SendCommand(Page1.GetState);
        }

        /// <summary>
        /// Fits the larger of the layer extents and the stepped axis length into the canvas minus
        /// margins. Example: width 800 and height 600 give a border length of 600, margins of 54
        /// and 84, and with x = y = 2 the result is scaleX 186.5 and scaleY 129, so 129 is used.
        /// </summary>
        private float GetScale(IEnumerable<NavigationLayer> layers, double width, double height)
        {
            // Starting just above zero keeps the running maxima positive. However, x and y stay 0
            // when no layer is used for scaling, leaving the axis length alone to set the scale.
            double minXNeeded = 0.0001;
            double minYNeeded = 0.0001;
            double x = 0.0;
            double y = 0.0;
            double borderLength = Math.Min(width, height);

            // Iterate through all active layers to calculate max coordinates.
            foreach (var layer in layers)
            {
                if (layer.UsedForScaling())
                {
                    IList<MaxValueContainer> maxXY = layer.GetMaxXY();
                    if (maxXY == null) continue;

                    foreach (var container in maxXY)
                    {
                        double absX = Math.Abs(container.X);
                        double absY = Math.Abs(container.Y);

                        // Highest needed factor for the diameter of the longest axis.
                        minXNeeded = Math.Max(absX, minXNeeded);
                        minYNeeded = Math.Max(absY, minYNeeded);

                        // x and y track the running maxima across every container of every scaling
                        // layer.
                        x = minXNeeded;
                        y = minYNeeded;
                    }
                }
            }

            // The axis length is stepped from the larger extent, then x and y are widened to at
            // least that length so the whole axis fits.
            m_axisLength = GetAxisLength(Math.Max(x, y), m_axisLength, m_scaleFactor);
            x = Math.Max(m_axisLength, x);
            y = Math.Max(m_axisLength, y);


            // Calculates scalefactor.
            double scaleX = 0.5 * (width - borderLength * MarginX) / x;
            double scaleY = 0.5 * (height - borderLength * MarginY) / y;
            double scale = Math.Min(scaleX, scaleY);
            m_lastScale = scale;

            // The same value goes to Graphics with center (0,0); the layers read it back through
            // Scales and ScaleInverse.
            Graphics.ChangeScaleAndCenter(new Scales(m_lastScale, m_lastScale), new Models.SimplePoint2D(0, 0));
            return (float)m_lastScale;
        }

        /// <summary>
        /// Chooses the axis length as m_minAxisLength times an entry of m_scaleFactors, records the
        /// chosen factor in m_scaleFactor, and compares values through the Epsilon-tolerant
        /// extensions.
        /// </summary>
        private double GetAxisLength(double maxValue, double lastAxisLength, int lastScaleFactor)
        {
            // Growth case. Example: with minimum 1 and maxValue 3.5, the first factor with factor
            // × 1 ≥ 3.5 is 4, so the axis becomes 4. If no factor is large enough, Find yields 0
            // and the axis length becomes 0.
            if (maxValue.IsGreaterThanEpsilon(lastAxisLength, Epsilon))
            {
                var scaleFactor = m_scaleFactors.Find(x => (x * m_minAxisLength).IsGreaterOrEqualThanEpsilon(maxValue, Epsilon));
                m_scaleFactor = scaleFactor;
                return m_minAxisLength * scaleFactor;
            }

            // Shrink case: keeps factors below the previous one whose length, reduced to 80%,
            // still exceeds maxValue. Example: with previous factor 4, minimum 1 and maxValue 0.5,
            // factors 1, 2 and 3 qualify, and 1 is used.
            var possibleGreaterFactors = m_scaleFactors.FindAll(x => (x < lastScaleFactor) && (x * 0.8 * m_minAxisLength).IsGreaterThanEpsilon(maxValue, Epsilon));

            // in case there are possible new factors
            if (possibleGreaterFactors.Count != 0)
            {
                // Use smallest possible factor instead of calculating it
                m_scaleFactor = possibleGreaterFactors.First();
                return m_minAxisLength * m_scaleFactor;
            }

            // return last axis length
            m_scaleFactor = lastScaleFactor;
            // Without a qualifying smaller factor, the previous factor is kept together with the
            // axis length passed in.
            return lastAxisLength;
        }

        /// <summary>
        /// Read by layers during Draw; it is only current after GetScale has run in the current
        /// paint.
        /// </summary>
        internal double GetAxisLength()
        {
            return m_axisLength;
        }
    }
}
