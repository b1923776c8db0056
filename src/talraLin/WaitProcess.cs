using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace talraLin
{
    /// <summary>
    /// 加载过程类，用于窗口加载中等待效果
    /// </summary>
    public class WaitProcess
    {
        private delegate void CloseFormDelegate();
        private delegate void InvokeFormHandle(double opacity);

        /// <summary>
        /// One form is shared by every instance, so a new WaitProcess closes whatever window an
        /// earlier instance left open before replacing it.
        /// </summary>
        private static WaitingForm waitMess = null;
        //当前的宿主控件
        private Control ctrl = null;
        /// <summary>
        /// Set to true while no show is pending. WaitShow only starts a thread when it is true, and
        /// only DoCloseJob sets it back, so repeated WaitShow calls start at most one window.
        /// </summary>
        private bool canShow = true;
        /// <summary>
        /// Set when WaitClose comes before the thread has created the window, so the window is
        /// closed as soon as it is shown. WaitShow clears it.
        /// </summary>
        private volatile bool closeFirst = false;
        /// <summary>
        /// The host control's client origin on the screen. WaitShow reads it on the host's own
        /// thread, because the display thread may not use the host's handle.
        /// </summary>
        private Point hostOrigin = Point.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public WaitProcess()
        {
            // WaitClose runs DoCloseJob, which only closes a form that has been created, so an
            // instance that was built but never shown is simply replaced.
            if (waitMess != null)
            {
                WaitClose();
            }

            waitMess = new WaitingForm();
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="c">截矩范围控件（一个Container类）</param>
        public WaitProcess(Control c)
        {
            if (waitMess != null)
            {
                WaitClose();
            }

            waitMess = new WaitingForm();
            this.ctrl = c;
        }

        /// <summary>
        /// 设置等待窗口的透明度
        /// </summary>
        /// <param name="opacity"></param>
        private void SetFormOpacity(double opacity)
        {
            // The form is shown from its own thread, so calls from any other thread are marshalled
            // onto it through Invoke.
            if (waitMess.InvokeRequired)
            {
                InvokeFormHandle hdl = new InvokeFormHandle(SetFormOpacity);
                waitMess.Invoke(hdl, new object[] { opacity });
            }
            else
            {
                waitMess.Opacity = opacity;
            }
        }

        /// <summary>
        /// 显示等待
        /// </summary>
        private void ShowWaitMess()
        {
            // This runs on the background thread started by WaitShow. The form and its message
            // loop belong to that thread from here on.
            try
            {
                if (waitMess == null || waitMess.IsDisposed)
                {
                    waitMess = new WaitingForm();
                }

                if (!waitMess.IsDisposed)
                {
                    waitMess.Shown += new EventHandler(waitMess_Shown);
                    if (ctrl != null)
                    {
                        waitMess.StartPosition = FormStartPosition.Manual;
                        Form parentForm = ctrl.FindForm();
                        try
                        {
                            // A visible control with a parent form takes the form's opacity; a
                            // hidden control keeps the window invisible.
                            if (!ctrl.Visible)
                                SetFormOpacity(0);
                            else
                                SetFormOpacity(0.9f);

                            if (parentForm != null && ctrl.Visible)
                            {
                                SetFormOpacity(parentForm.Opacity);
                            }
                        }
                        catch
                        { 
                        }

                        // Without a handle the control has no screen position, so the window falls
                        // back to the centre of the screen.
                        if (ctrl.IsHandleCreated && !ctrl.IsDisposed)
                            SetWaitingFrmLocaltion(ctrl, waitMess);
                        else
                            waitMess.StartPosition = FormStartPosition.CenterScreen;

                        // ShowDialog blocks this thread until the window closes, so the handlers
                        // below are attached only after it has closed.
                        if (!waitMess.Visible)
                            waitMess.ShowDialog();

                        ctrl.VisibleChanged += new EventHandler(ctrl_VisibleChanged);

                        if (ctrl is Form)
                        {
                            (ctrl as Form).SizeChanged += new EventHandler(WaitProcess_SizeChanged);
                            (ctrl as Form).Activated += new EventHandler(WaitProcess_Activated);
                            (ctrl as Form).Deactivate += new EventHandler(WaitProcess_Deactivate);
                        }
                    }
                    else
                    {
                        waitMess.StartPosition = FormStartPosition.CenterScreen;
                        if (!waitMess.Visible)
                            waitMess.ShowDialog();
                    }
                }
            }
            catch (ThreadAbortException ee)
            {
                MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// A close that came while the window was being created closes it as soon as its message
        /// loop runs.
        /// </summary>
        void waitMess_Shown(object sender, EventArgs e)
        {
            if (closeFirst) waitMess.BeginInvoke(new CloseFormDelegate(DoCloseJob));
        }

        /// <summary>
        /// 设置屏幕Frm的截矩位置
        /// </summary>
        /// <param name="parent">窗口控件(一个Container类的子控件)</param>
        /// <param name="Frm">当前设置的等待窗口</param>
        private void SetWaitingFrmLocaltion(Control parent, Control Frm)
        {
            // Both rectangles are in screen coordinates, the host's from the origin WaitShow read.
            // ComputeRectLc then takes only widths and heights from them in the centred case, so
            // the offset is relative to the control.
            Rectangle rcParent = new Rectangle(hostOrigin.X + parent.Left, hostOrigin.Y + parent.Top, parent.Width, parent.Height);
            Rectangle rcChild = Frm.RectangleToScreen(Frm.ClientRectangle);
            Point newLoc = ComputeRectLc(rcParent, rcChild, ContentAlignment.MiddleCenter);//重新设置WaitingForm截矩
            // The centred offset is turned back into screen coordinates by way of the host's
            // origin, which sets where the waiting form appears.
            Frm.Location = new Point(hostOrigin.X + newLoc.X, hostOrigin.Y + newLoc.Y);
        }

        /// <summary>
        /// Returns the child's offset inside the parent for the given alignment, clamped at 0 when
        /// the child is larger. Example: parent 400x300 and child 200x100 with MiddleCenter give
        /// (100, 100).
        /// </summary>
        Point ComputeRectLc(Rectangle rcParent, Rectangle rcChild, ContentAlignment alg)
        {
            int nLeft = 0, nTop = 0;
            if (((alg == ContentAlignment.TopCenter ||
               alg == ContentAlignment.TopLeft) ||
               alg == ContentAlignment.TopRight))
            {
                nTop = 0;
            }
            else if (((alg == ContentAlignment.BottomCenter ||
             alg == ContentAlignment.BottomLeft) ||
             alg == ContentAlignment.BottomRight))
            {
                // Bottom and Right use the parent's screen edges rather than its size, unlike the
                // Middle and Center cases.
                nTop = rcParent.Bottom - rcChild.Height;
                if (nTop < 0)
                    nTop = 0;
            }
            else if (((alg == ContentAlignment.MiddleCenter ||
                alg == ContentAlignment.MiddleLeft) ||
                alg == ContentAlignment.MiddleRight))
            {
                if ((rcParent.Height - rcChild.Height) < 0)
                    nTop = 0;
                else
                    nTop = (rcParent.Height - rcChild.Height) / 2;
            }

            if (((alg == ContentAlignment.BottomLeft ||
                    alg == ContentAlignment.MiddleLeft) ||
                    alg == ContentAlignment.TopLeft))
            {
                nLeft = rcParent.Left;
            }
            else if (((alg == ContentAlignment.BottomCenter ||
               alg == ContentAlignment.MiddleCenter) ||
               alg == ContentAlignment.TopCenter))
            {
                if ((rcParent.Width - rcChild.Width) < 0)
                    nLeft = 0;
                else
                    nLeft = (rcParent.Width - rcChild.Width) / 2;
            }
            else if (((alg == ContentAlignment.BottomRight ||
                   alg == ContentAlignment.MiddleRight) ||
                   alg == ContentAlignment.TopRight))
            {
                nLeft = rcParent.Right - rcChild.Width;
                if (nLeft < 0)
                    nLeft = 0;
            }

            return new Point(nLeft, nTop);
        }



        /// <summary>
        /// Visible状态发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ctrl_VisibleChanged(object sender, EventArgs e)
        {
            Control pCtrl = sender as Control;
            if (pCtrl == null)
                return;

            if (waitMess != null && !waitMess.IsDisposed)
                waitMess.Visible = pCtrl.Visible;
        }

        /// <summary>
        /// Form的窗口大小发生改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WaitProcess_SizeChanged(object sender, EventArgs e)
        {
            // This assumes the sender is a Form, which is only true because the handler is
            // subscribed only when ctrl is a Form.
            if ((sender as Form).WindowState == FormWindowState.Minimized)
            {
                if (waitMess != null && !waitMess.IsDisposed)
                {
                    waitMess.WindowState = FormWindowState.Minimized;
                }
            }
            else
            {
                // Here the form is neither checked for null nor checked for having been disposed.
                waitMess.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Form的窗口激活时，等候窗口置于前端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WaitProcess_Activated(object sender, EventArgs e)
        {
            if (waitMess != null && !waitMess.IsDisposed)
            {
                waitMess.BringToFront();
            }
        }

        /// <summary>
        /// Form的窗口失去激活时，等候窗口置于后端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WaitProcess_Deactivate(object sender, EventArgs e)
        {
            if (waitMess != null && !waitMess.IsDisposed)
            {
                waitMess.SendToBack();
            }
        }

        /// <summary>
        /// 显示等待窗口
        /// </summary>
        public void WaitShow(string msg)
        {
            try
            {
                if (canShow)
                {
                    canShow = false;
                    closeFirst = false;
                    if (ctrl != null && ctrl.IsHandleCreated && !ctrl.IsDisposed)
                        hostOrigin = ctrl.PointToScreen(Point.Empty);

                    if (!string.IsNullOrEmpty(msg))
                    {
                        if (waitMess == null || waitMess.IsDisposed)
                        {
                            waitMess = new WaitingForm();
                        }
                        waitMess.Msg = msg;
                    }

                    // A background thread does not keep the process alive, so the window goes away
                    // with the application even when WaitClose is never called.
                    Thread td = new Thread(new ThreadStart(ShowWaitMess));
                    td.IsBackground = true;
                    td.Start();
                }
            }
            catch (ThreadAbortException ee)
            {
                MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// 关闭等待窗口
        /// </summary>
        public void WaitClose()
        {
            try
            {
                // When the form lives on the display thread, the close is run there through
                // Invoke. Any exception, including one from a form that was never shown, is
                // ignored.
                if (waitMess.InvokeRequired)
                    waitMess.Invoke(new CloseFormDelegate(DoCloseJob));
                else
                    this.DoCloseJob();
            }
            catch
            { 
            }
        }

        private void DoCloseJob()
        {
            try
            {
                if (!waitMess.IsDisposed)
                {
                    // A form that has not yet been created is only marked, and the thread closes it
                    // once shown.
                    if (waitMess.Created)
                    {
                        canShow = true;
                        // Closing ends the ShowDialog on the display thread, which lets
                        // ShowWaitMess go on and return.
                        waitMess.Close();//关闭窗口
                        waitMess.Dispose();
                    }
                    else
                        closeFirst = true;
                }
            }
            catch (ThreadAbortException ee)
            {
                MessageBox.Show(ee.Message);
            }
        }
    }
}
