/*
 * Canvas that draws a light grid, with lines every 100 units across and down its area, only while
 * the Ruler setting is on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ImageTouch {
    public class RulerCanvas : Canvas {
        private Color _color = Colors.LightGray;

        public void LineColor( Color col ) {
            // Alpha is dropped: the color is rebuilt fully opaque, then a redraw is requested.
            _color = Color.FromRgb(col.R, col.G, col.B);
            InvalidateVisual(); // 再描画させる
        }

        protected override void OnRender(DrawingContext dc) {
            base.OnRender(dc);

            if (!ImageTouch.Properties.Settings.Default.Ruler)
                return;

            var pen = new Pen(new SolidColorBrush(_color),0.5); // ボーダーブラシと太さ
            // Width 350 gives lines at 100, 200 and 300.
            for (int x = 100; x < ActualWidth; x += 100) {
                dc.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight));
            }
            for (int y = 100; y < ActualHeight; y += 100) {
                dc.DrawLine(pen, new Point(0, y), new Point(ActualWidth, y));
            }
        }
    }
}
