/*
 * The constructor attaches a single pinch recognizer. On Started, the handler records Content's
 * scale and moves the anchor to the pinch origin. On Running, it adds each step's change, weighted
 * by that start scale, to currentScale.
 */
using System;
using Xamarin.Forms;

namespace Telvitra.Views
{
    /// <summary>
    /// Zooms its Content with a pinch gesture, from 1x to 4x, around the pinch point.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        double currentScale = 1;
        double startScale = 1;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                startScale = Content.Scale;
                Content.AnchorX = e.ScaleOrigin.X;
                Content.AnchorY = e.ScaleOrigin.Y;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // For example, with startScale 1, currentScale 2 and e.Scale 1.1, the result is 2
                // + 0.1 × 1 = 2.1, then clamped to the range 1–4.
                currentScale = Math.Min(4, Math.Max(1, currentScale + (e.Scale - 1) * startScale));
                Content.Scale = currentScale;
            }
        }
    }
}
