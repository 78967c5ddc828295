/*
 * Animates a row of dots sliding left to right, drawn by a background thread rather than by
 * OnPaint. OnLoad and OnResize create the Graphics object that the thread draws through, and Start
 * allocates an off-screen buffer on it at the current size. OnResize first snaps the width to a
 * multiple of 10, then stops any running thread, rebuilds the Graphics and starts the thread
 * again. The loop draws a frame every 25 ms until the control is disposed or Stop aborts the
 * thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace Renlelia.Types.GUI.Controls
{
    /// <summary>
    /// Элемент Control для анимаций
    /// </summary>
    public class WaitAnimation : UserControl
    {
        private int pointsCount = 5;
        /// <summary>
        /// Количество точек
        /// </summary>
        [DefaultValueAttribute(5)]
        public int PointsCount
        {
            get { return pointsCount; }

            set
            {
                // At least one dot is required, because the drawing loop reads the last element of
                // the position array.
                if (value < 1)
                    throw new ArgumentOutOfRangeException();
                pointsCount = value;
            }
        }
        /// <summary>
        /// Конструктор класса 
        /// </summary>
        public WaitAnimation()
        {
            InitializeComponent();
        }

        Thread drawThread;
        Graphics gruph;
        /// <summary>
        /// Отрисовка при расширении элемента Control
        /// </summary>
        /// <param name="e">Аргументы EventArgs события Resize</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Setting Width raises OnResize again, so the rebuild happens on that second call. For
            // example, 615 becomes 610, and 610 passes on to the else branch.
            if (Width % 10 != 0)
                Width = Width / 10 * 10;
            else try
                {
                    if (IsHandleCreated)
                    {
                        // Only a thread that is still alive is restarted after the rebuild. A
                        // stopped animation stays stopped.
                        bool restart = drawThread != null && drawThread.IsAlive;
                        if (restart)
                        {
                            drawThread.Abort();
                            drawThread.Join();
                        }
                        if (gruph != null)
                            gruph.Dispose();
                        // The drawing thread renders through this Graphics, so it is recreated
                        // after a resize. A thread that was running is started again with a
                        // buffer at the new size.
                        gruph = CreateGraphics();
                        if (restart)
                            Start();
                    }
                }
                catch (Exception)
                { }
        }
        /// <summary>
        /// Отрисовка элемента Control
        /// </summary>
        /// <param name="e">Аргументы EventArgs события Load</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                // The drawing thread allocates its buffer on this Graphics, so it has to exist
                // before Start is called.
                if (gruph != null)
                    gruph.Dispose();
                gruph = CreateGraphics();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Переопределяет закраску поверхности компонента.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(BackColor);
        }

        /// <summary>
        /// Запуск анимации
        /// </summary>
        public void Start()
        {
            if (drawThread != null)
            {
                // Start returns early only when the state is exactly Running. Any other state,
                // such as a thread paused inside Thread.Sleep, is aborted and replaced.
                if (drawThread.ThreadState == System.Threading.ThreadState.Running)
                    return;
                try
                {
                    drawThread.Abort();
                }
                catch (Exception) { }
            }
            drawThread = new Thread(() =>
            {
                // Any exception, including the abort from Stop or OnResize, ends the loop and is
                // not reported.
                try
                {
                    // The buffer keeps the size the control had when the thread started, which is
                    // why OnResize restarts the thread.
                    using (BufferedGraphics b = BufferedGraphicsManager.Current.Allocate(gruph, new Rectangle(0, 0, Width, Height)))
                    {
                        b.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                        using (SolidBrush x = new SolidBrush(ForeColor))
                        {
                            int[] pos = new int[pointsCount];

                            // With 5 dots the start positions are -18, -36, -54, -72 and -90. All
                            // begin off the left edge, 18 pixels apart.
                            for (int i = 1; i <= pos.Length; i++)
                                pos[i - 1] = -i * 18; // for initial point positions

                            do
                            {
                                b.Graphics.Clear(BackColor);

                                // Each dot is a 4x4 circle centred on its position along the top
                                // edge.
                                for (int i = 0; i < pos.Length; i++)
                                    b.Graphics.FillEllipse(x, pos[i] - 2, 0, 4, 4);

                                for (int i = 0; i < pos.Length; i++)
                                {
                                    // A dot at or left of -18 moves 3 pixels per frame. Otherwise
                                    // it moves |(Width/2 - pos)/10|, but never less than 3. With
                                    // Width 610, a dot at 0 moves 30, at 300 it moves 3, and at
                                    // 500 it moves 19, so dots slow down near the centre.
                                    int val = pos[i] <= -18 ? 0 : ((Width / 2 - pos[i]) / 10);
                                    pos[i] += Math.Max(3, Math.Abs(val));
                                }

                                // The last dot started furthest left, so once it passes the right
                                // edge all dots are reset together.
                                if (pos[pos.Length - 1] > Width)
                                    for (int i = 1; i <= pos.Length; i++)
                                        pos[i - 1] = -i * 18; // for  point positions

                                b.Render();
                                // The 25 ms pause caps the animation at about 40 frames per
                                // second.
                                Thread.Sleep(25);
                            } while (!IsDisposed);

                        }
                    }
                }
                catch (Exception) { }
            });
            try
            {
                drawThread.Start();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Остановка анимации
        /// </summary>
        public void Stop()
        {
            // drawThread is kept after the abort, and the next Start replaces it because its state
            // is no longer Running.
            if (drawThread != null)
                drawThread.Abort();
        }

        /// <summary>
        /// Очистка ресурсов, используемых элементом Control.
        /// </summary>
        /// <param name="disposing">Значение true, если управляемые ресурсы должны быть удалены, иначе — false.</param>
        protected override void Dispose(bool disposing)
        {
            // The Graphics shared with the drawing thread is released together with the control.
            if (disposing && (gruph != null))
                gruph.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WaitAnimation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ForeColor = Color.FromArgb(50, 148, 196);
            this.MaximumSize = new System.Drawing.Size(2048, 20);
            this.MinimumSize = new System.Drawing.Size(50, 5);
            this.Name = "WaitAnimation";
            this.Size = new System.Drawing.Size(615, 20);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
