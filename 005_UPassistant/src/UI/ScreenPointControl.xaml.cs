/*
 * Lets the user pick a point by dragging a thumb on a canvas inside mainPanel. Each drag step
 * moves the thumb but keeps it fully inside the panel. When the drag ends, the thumb's canvas left
 * and top are sent through PointConfirm. setPoint places the thumb from code without raising the
 * event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UPassistant.Models;

namespace UPassistant.UI
{
    /// <summary>
    /// ScreenPointControl.xaml 的交互逻辑
    /// </summary>


    public partial class ScreenPointControl : UserControl
    {
        public delegate void pointConfirm(double x, double y);
        public event pointConfirm PointConfirm;
        
        public ScreenPointControl()
        {
            InitializeComponent();
        }

        public void setPoint(double x,double y)
        {
            Canvas.SetLeft(thumb, x);
            Canvas.SetTop(thumb, y);
        }

        private void thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // 计算当前坐标  
            double left = Canvas.GetLeft(thumb) + e.HorizontalChange;
            double top = Canvas.GetTop(thumb) + e.VerticalChange;

            if (top <= 0)
            {
                top = 0;
            }
            if (top >= mainPanel.ActualHeight - thumb.Height)
            {
                top = mainPanel.ActualHeight - thumb.Height;
            }

            if (left <= 0)
            {
                left = 0;
            }
            // Keeps the thumb's far edge inside the panel. With a 400-wide panel and a 20-wide
            // thumb, a left of 395 becomes 380, and top is clamped the same way.
            if (left >= mainPanel.ActualWidth - thumb.Width)
            {
                left = mainPanel.ActualWidth - thumb.Width;
            }

            // 设置拖动控件当前位置  
            Canvas.SetLeft(thumb, left);
            Canvas.SetTop(thumb, top);
        }

        private void thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            try
            {
                // Any exception thrown while confirming is logged at debug level and not rethrown.
                this.PointConfirm((double)Canvas.GetLeft(thumb), (double)Canvas.GetTop(thumb));
            }catch(Exception ex)
            {
                LogHelper.getLogger().Debug("设置定点错误", ex);
            }
        }

        private void thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {

        }
    }
}
