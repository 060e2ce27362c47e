/*
 * Vertical LinearLayout that lets the user pinch-zoom, double-tap zoom and drag one ImageView by
 * editing a single Matrix set as that view's image matrix. SetImageView must run before touches
 * arrive, since every gesture path writes to _imageView. A posted fit computes _baseScale and
 * centers the image. The scale and gesture listeners then change _scale through ApplyScaleAtPoint,
 * and the touch listener pans through ApplyTranslation. Each change ends in CheckBounds, which
 * keeps the image edge-to-edge when larger than the view and centered when smaller.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SelveTor.Droid.CustomWidgets
{
    public class ZoomLinearLayout : LinearLayout
    {
        private const float MinScale = 1f;
        private const float MaxScale = 4f;

        /// <summary>
        /// Shared transform for the image; each step post-multiplies onto it, so scale and
        /// translation accumulate.
        /// </summary>
        private Matrix _matrix;
        /// <summary>
        /// Current zoom relative to the drawable's intrinsic size, kept in step with the matrix
        /// scale by ApplyScaleAtPoint.
        /// </summary>
        private float _scale = 1f;
        private float _baseScale = 1f;
        private float _lastTouchX;
        private float _lastTouchY;
        private bool _isDragging;
        /// <summary>
        /// Toggled only by double tap; a pinch does not change it.
        /// </summary>
        private bool _isZoomedIn;
        private ImageView _imageView;
        private ScaleGestureDetector _scaleDetector;
        private GestureDetector _gestureDetector;
        
        
        public ZoomLinearLayout(Context context) : base(context){
            Initialize(context);
        }
        
        public ZoomLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs){
            Initialize(context);
        }
        
        private void Initialize(Context context){
            _matrix = new Matrix();
            this.SetWillNotDraw(false);
            this.Orientation = Orientation.Vertical;

            _scaleDetector = new ScaleGestureDetector(context, new ScaleListener(this));
            _gestureDetector = new GestureDetector(context, new GestureListener(this));

            // A single listener feeds both detectors and also handles dragging.
            this.SetOnTouchListener(new TouchListener(this));
        }
        
        public void SetImageView(ImageView imageView){
            _imageView = imageView;
            _imageView.SetScaleType(ImageView.ScaleType.Matrix);
            _imageView.ImageMatrix = _matrix;

            // Ensure the image gets centered and fitted to view
            Post(FitImageToLayout);
        }

        /// <summary>
        /// Posted so it runs after layout, when Width and Height are known.
        /// </summary>
        private void FitImageToLayout(){
            int viewWidth = this.Width;
            int viewHeight = this.Height;

            int imageWidth = _imageView.Drawable.IntrinsicWidth;
            int imageHeight = _imageView.Drawable.IntrinsicHeight;

            if (viewWidth <= 0 || viewHeight <= 0 || imageWidth <= 0 || imageHeight <= 0) return;

            // Calculate base scale so image fits fully in view
            float scaleX = (float)viewWidth / imageWidth;
            float scaleY = (float)viewHeight / imageHeight;
            // For a 1000x500 view and a 2000x2000 image, scaleX is 0.5 and scaleY 0.25. The image
            // is therefore shown at 0.25 as 500x500, and CheckBounds moves it right by 250 to
            // center it.
            _baseScale = Math.Min(scaleX, scaleY);
            _scale = _baseScale;

            // SetScale replaces the whole matrix, dropping any earlier pan.
            _matrix.SetScale(_scale, _scale);
            _imageView.ImageMatrix = _matrix;

            CheckBounds();
        }

        private void ApplyScaleAtPoint(float newScale, float focusX, float focusY){
            // scaleFactor is relative: going from 1 to 2 at focus (100, 100) doubles distances
            // from that point, which stays put.
            float scaleFactor = newScale / _scale;
            _scale = newScale;

            // PostScale scales about the origin here, so the two translates move the pivot to
            // the focus point.
            _matrix.PostTranslate(-focusX, -focusY);
            _matrix.PostScale(scaleFactor, scaleFactor);
            _matrix.PostTranslate(focusX, focusY);

            _imageView.ImageMatrix = _matrix;
            CheckBounds();
        }
        
        private void ApplyTranslation(float dx, float dy){
            _matrix.PostTranslate(dx, dy);
            _imageView.ImageMatrix = _matrix;
            CheckBounds();
        }

        private void CheckBounds(){
            float[] matrixValues = new float[9];
            _matrix.GetValues(matrixValues);

            float translateX = matrixValues[Matrix.MtransX];
            float translateY = matrixValues[Matrix.MtransY];
            float scaleX = matrixValues[Matrix.MscaleX];

            // Scaling is always uniform here, so scaleX also serves for the height.
            float imageWidth = _imageView.Drawable.IntrinsicWidth * scaleX;
            float imageHeight = _imageView.Drawable.IntrinsicHeight * scaleX;

            float viewWidth = this.Width;
            float viewHeight = this.Height;

            float deltaX = 0, deltaY = 0;

            // Horizontal clamping
            if (imageWidth > viewWidth){
                // Larger than the view: close any gap at an edge. With view width 1000, an image
                // 1500 wide at translateX -600 ends at 900, so deltaX is 100.
                if (translateX > 0)
                    deltaX = -translateX;
                else if (translateX + imageWidth < viewWidth)
                    deltaX = viewWidth - (translateX + imageWidth);
            }
            else{
                // Smaller or equal: center on that axis, whatever the pan.
                deltaX = (viewWidth / 2f) - (translateX + imageWidth / 2f);
            }

            // Vertical clamping
            if (imageHeight > viewHeight){
                if (translateY > 0)
                    deltaY = -translateY;
                else if (translateY + imageHeight < viewHeight)
                    deltaY = viewHeight - (translateY + imageHeight);
            }
            else{
                deltaY = (viewHeight / 2f) - (translateY + imageHeight / 2f);
            }

            _matrix.PostTranslate(deltaX, deltaY);
            _imageView.ImageMatrix = _matrix;
        }

// Scale Listener
        private class ScaleListener : Java.Lang.Object, ScaleGestureDetector.IOnScaleGestureListener{
            private readonly ZoomLinearLayout _zoomLinearLayout;

            public ScaleListener(ZoomLinearLayout zoomLinearLayout){
                _zoomLinearLayout = zoomLinearLayout;
            }


            // Clamp scale from going too small or too big
            public bool OnScale(ScaleGestureDetector detector){
                // Example: _scale 3.5 and factor 1.5 give 5.25, capped at 4; with _baseScale 0.25
                // a pinch can shrink down to 0.25.
                float scaleFactor = detector.ScaleFactor;
                // Keeps the scale within MinScale..MaxScale, lowering the floor to the fitted base
                // scale when that sits below 1x.
                float newScale = Math.Max(Math.Min(MinScale, _zoomLinearLayout._baseScale), Math.Min(MaxScale, _zoomLinearLayout._scale * scaleFactor));

                _zoomLinearLayout.ApplyScaleAtPoint(newScale, detector.FocusX, detector.FocusY);
                return true;

            }

            public bool OnScaleBegin(ScaleGestureDetector detector){
                // Returning true lets the detector deliver OnScale calls for this gesture.
                return true;
            }

            public void OnScaleEnd(ScaleGestureDetector detector){
            }
        }

        // Touch Listener
        private class TouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener{
            private readonly ZoomLinearLayout _zoomLinearLayout;

            public TouchListener(ZoomLinearLayout zoomLinearLayout){
                _zoomLinearLayout = zoomLinearLayout;
            }

            public bool OnTouch(Android.Views.View v, MotionEvent e){
                // Both detectors see every event before the drag logic, so double tap and pinch
                // work alongside panning.
                _zoomLinearLayout._gestureDetector.OnTouchEvent(e);
                _zoomLinearLayout._scaleDetector.OnTouchEvent(e);

                switch (e.ActionMasked){
                    case MotionEventActions.Down:
                        _zoomLinearLayout._lastTouchX = e.GetX();
                        _zoomLinearLayout._lastTouchY = e.GetY();
                        _zoomLinearLayout._isDragging = true;
                        break;

                    // A pinch also sends Move events, so the first pointer's movement pans the
                    // image while it scales.
                    case MotionEventActions.Move:
                        if (_zoomLinearLayout._isDragging){
                            float dx = e.GetX() - _zoomLinearLayout._lastTouchX;
                            float dy = e.GetY() - _zoomLinearLayout._lastTouchY;
                            _zoomLinearLayout.ApplyTranslation(dx, dy);
                            _zoomLinearLayout._lastTouchX = e.GetX();
                            _zoomLinearLayout._lastTouchY = e.GetY();
                        }

                        break;

                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        _zoomLinearLayout._isDragging = false;
                        break;
                }

                // Consuming every event keeps the gesture stream coming to this listener.
                return true;

            }
        }

// Gesture Listener for Double Tap
        private class GestureListener : GestureDetector.SimpleOnGestureListener{
            private readonly ZoomLinearLayout _zoomLinearLayout;

            public GestureListener(ZoomLinearLayout zoomLinearLayout){
                _zoomLinearLayout = zoomLinearLayout;
            }

            public override bool OnDoubleTap(MotionEvent e){
                // Event coordinates are already view-local, so the zoom point is the tap itself.
                float tapX = e.GetX();
                float tapY = e.GetY();

                // Whatever a pinch has done, this returns to _baseScale; CheckBounds then
                // recenters an image smaller than the view.
                if (_zoomLinearLayout._isZoomedIn){
                    // Zoom out to base scale centered
                    _zoomLinearLayout.ApplyScaleAtPoint(_zoomLinearLayout._baseScale,
                        _zoomLinearLayout.Width / 2f, _zoomLinearLayout.Height / 2f);
                    _zoomLinearLayout._isZoomedIn = false;
                }
                else{
                    // Zoom in centered on tap
                    float zoomInScale = Math.Min(MaxScale, _zoomLinearLayout._scale * 2.5f);
                    _zoomLinearLayout.ApplyScaleAtPoint(zoomInScale, tapX, tapY);
                    _zoomLinearLayout._isZoomedIn = true;
                }

                return true;            }
        }
    }


}
