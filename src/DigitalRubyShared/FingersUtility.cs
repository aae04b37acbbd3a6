/*
 * Extension methods that turn a UI Image into a straight line segment between two points by
 * stretching, pivoting and rotating its RectTransform rather than drawing pixels. Every overload
 * funnels into the point-to-point version with colour and width, filling in white and a width of 1
 * where they are omitted. The Rect overloads treat the rect as a diagonal from its corner (x, y)
 * to (x + width, y + height). The image must already sit on a canvas, because the length is
 * divided by that canvas's scale factor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DigitalRubyShared
{
    public static class FingersUtility
    {
        /// <summary>
        /// Draws a white line on the image
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="rect">Rect</param>
        public static void DrawLine(this UnityEngine.UI.Image img, Rect rect)
        {
            DrawLine(img, rect, Color.white, 1.0f);
        }

        /// <summary>
        /// Draws a line on the image
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="rect">Rect</param>
        /// <param name="color">Color</param>
        public static void DrawLine(this UnityEngine.UI.Image img, Rect rect, Color color)
        {
            DrawLine(img, rect, color, 1.0f);
        }

        /// <summary>
        /// Draws a white line on the image
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="rect">Rect</param>
        /// <param name="width">Width</param>
        public static void DrawLine(this UnityEngine.UI.Image img, Rect rect, float width)
        {
            DrawLine(img, rect, Color.white, width);
        }

        /// <summary>
        /// Draws a line on the image
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="rect">Rect</param>
        /// <param name="color">Color</param>
        /// <param name="width">Width</param>
        public static void DrawLine(this UnityEngine.UI.Image img, Rect rect, Color color, float width)
        {
            // The rect is read as a diagonal, not as a box to outline: rect (10, 10, 100, 0) gives
            // a horizontal line from (10, 10) to (110, 10).
            DrawLine(img, new Vector2(rect.x, rect.y), new Vector2(rect.x + rect.width, rect.y + rect.height), color, width);
        }

        /// <summary>
        /// Draws a white line in an image from point a to point b
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="pointA">Point a</param>
        /// <param name="pointB">Point b</param>
        public static void DrawLine(this UnityEngine.UI.Image img, Vector2 pointA, Vector2 pointB)
        {
            DrawLine(img, pointA, pointB, Color.white, 1.0f);
        }

        /// <summary>
        /// Draws a line in an image from point a to point b
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="pointA">Point a</param>
        /// <param name="pointB">Point b</param>
        /// <param name="color">Color of the line</param>
        public static void DrawLine(this UnityEngine.UI.Image img, Vector2 pointA, Vector2 pointB, Color color)
        {
            DrawLine(img, pointA, pointB, color, 1.0f);
        }

        /// <summary>
        /// Draws a white line in an image from point a to point b
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="pointA">Point a</param>
        /// <param name="pointB">Point b</param>
        /// <param name="width">Width of the line</param>
        public static void DrawLine(this UnityEngine.UI.Image img, Vector2 pointA, Vector2 pointB, float width)
        {
            DrawLine(img, pointA, pointB, Color.white, width);
        }

        /// <summary>
        /// Draws a line in an image from point a to point b
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="pointA">Point a</param>
        /// <param name="pointB">Point b</param>
        /// <param name="color">Color of the line</param>
        /// <param name="width">Width of the line</param>
        public static void DrawLine(this UnityEngine.UI.Image img, Vector2 pointA, Vector2 pointB, Color color, float width)
        {
            RectTransform trans = img.rectTransform;
            // The colour goes onto Image.color, so a material shared with other images keeps its
            // own.
            img.color = color;

            Vector2 difference = pointB - pointA;
            // Atan2 gives the angle of the segment in degrees, counter-clockwise from the positive
            // x axis; for pointA (0, 0) and pointB (30, 40) it is about 53.13.
            float rotation = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
            float distance = difference.magnitude;
            // The points are in screen pixels while sizeDelta is in canvas units, so the length is
            // divided by the scale factor; 50 pixels on a canvas scaled by 2 becomes 25 units. A
            // zero scale factor is skipped to avoid dividing by zero. Width is not divided and
            // stays in canvas units.
            if (img.canvas.scaleFactor > 0.0f)
            {
                distance /= img.canvas.scaleFactor;
            }
            trans.sizeDelta = new Vector2(distance, width);
            // A pivot at the left edge, centred vertically, anchors the line's start at pointA, so
            // the rotation below swings it around that point with its thickness centred on the
            // segment.
            trans.pivot = new Vector2(0.0f, 0.5f);
            trans.position = pointA;
            trans.rotation = Quaternion.Euler(0.0f, 0.0f, rotation);
        }
    }
}
