/*
 * A PictureBox that keeps a byte blob alongside its displayed image and, on double-click or
 * StartEdit, hands both to an external drawing program through temporary files. StartEdit raises
 * OnBeforeEdit to allow cancelling, writes the blob to a timestamp-named .tmp file, starts the
 * program with both file paths, a read-only flag and the control size, and blocks until it exits.
 * Unless ReadOnly, it then reloads the image and blob from those files, writes them to any data
 * bindings, and raises OnSampleDescChanged followed by OnEndEdite.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace talraLin
{
    public class SampleChart : PictureBox
    {
        public SampleChart()
        { }

        private string _picTmpPath;
        private string _descTmpPath;
        private byte[] _sampleDesc = null;
        private bool _readOnly = false;


        [DisplayName("绑定矢量数据")]
        [Bindable(BindableSupport.Yes)]
        public byte[] SampleDesc
        {
            get
            {
                return _sampleDesc;
            }
            set
            {
                // This is a reference comparison, so assigning a different array with identical
                // contents still raises OnSampleDescChanged.
                if (_sampleDesc != value)
                {
                    _sampleDesc = value;
                    if (OnSampleDescChanged != null)
                        OnSampleDescChanged(this, new EventArgs());
                }
            }
        }


        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
            }
        }


        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Editing runs to completion before the base handler, so MouseDoubleClick subscribers
            // already see the updated image and blob.
            StartEdit();
            base.OnMouseDoubleClick(e);
        }

        public delegate void OnBeforeEditHandle(object sender,ref bool Cancel);
        public event OnBeforeEditHandle OnBeforeEdit;
        public delegate void OnEndEditHandle(object sender,EventArgs e);
        public event OnEndEditHandle OnEndEdite;
        public delegate void OnSampleDescChangedHandle(object sender, EventArgs e);
        public event OnSampleDescChangedHandle OnSampleDescChanged;

        public void StartEdit()
        {
            bool cancel;
            if (OnBeforeEdit != null)
            {
                // A handler sets Cancel to true to stop the edit before any directory or file is
                // touched.
                cancel = false;
                OnBeforeEdit(this, ref cancel);
                if (cancel)
                    return;
            }

            string tmpDir = string.Format("{0}\\datacache\\DrawTmp\\", Application.StartupPath);
            Directory.CreateDirectory(tmpDir);
            // One file-time value names both temporary files, so the .tmp and .jpg differ only in
            // extension.
            string filenameNoext = DateTime.Now.ToFileTimeUtc().ToString();
            _descTmpPath = string.Format("{0}{1}.tmp", tmpDir, filenameNoext);
            _picTmpPath = string.Format("{0}{1}.jpg", tmpDir, filenameNoext);

            // With a null blob no .tmp file is written, so unless the program creates one, the
            // check below clears the image and blob.
            if (_sampleDesc != null)
            {
                File.WriteAllBytes(_descTmpPath, _sampleDesc);
            }

            FileSystemWatcher fsw = new FileSystemWatcher(tmpDir);
            fsw.Changed += new FileSystemEventHandler(fsw_Changed);
            string readOnly = "";
            if (ReadOnly)
                readOnly = "r";

            string args = string.Format("/{0}/{1}/{2}/{3}/{4}//sampleuser(10000)/PASSWORD_PLACEHOLDER",
                        _descTmpPath, _picTmpPath, readOnly, this.Size.Width, this.Size.Height);

            Process p = Process.Start(Application.StartupPath + "\\altatecDraw.exe", args);
            p.Exited += new EventHandler(p_Exited);
            // This blocks the UI thread until the drawing program closes.
            p.WaitForExit();
            p.Dispose();

            // In read-only mode nothing is read back, so neither property changes and no events
            // fire.
            if (ReadOnly)
                return;

            bool change = false;
            if (File.Exists(_picTmpPath))
            {
                Image = new Bitmap(_picTmpPath);
                _sampleDesc = File.ReadAllBytes(_descTmpPath);
                change = true;
            }

            // A missing .tmp file after the edit clears both the image and the blob; a .jpg that
            // is missing while the .tmp still exists leaves both unchanged.
            if (!File.Exists(_descTmpPath))
            {
                Image = null;
                _sampleDesc = null;
                change = true;
            }

            if (change)
            {
                // WriteValue copies the new property value into the bound data source.
                if (this.DataBindings["SampleDesc"] != null)
                {
                    this.DataBindings["SampleDesc"].WriteValue();
                }
                if (this.DataBindings["Image"] != null)
                {
                    this.DataBindings["Image"].WriteValue();
                }

                if (OnSampleDescChanged != null)
                    OnSampleDescChanged(this, new EventArgs());

                if (OnEndEdite != null)
                    OnEndEdite(this, new EventArgs());
            }
        }

        void p_Exited(object sender, EventArgs e)
        {
            
        }

        void fsw_Changed(object sender, FileSystemEventArgs e)
        {
           
        }

    }
}
