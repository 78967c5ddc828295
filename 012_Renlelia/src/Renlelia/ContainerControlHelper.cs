/*
 * Saves a Windows Forms form's layout in the current user's registry under a key path given by the
 * caller. RealModify handles the form's Load and FormClosed events. On close it writes the
 * position (unless the form starts centered), the size (unless the border is fixed) and each
 * SplitContainer's splitter distance and collapsed panels; on load it reads them back. Split
 * containers are keyed by the chain of their ancestors' names, so the read and write walks build
 * matching keys. Any exception in either handler ends that handler silently, and the remaining
 * settings are neither read nor written.
 */
using System;
using System.Windows.Forms;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

using Pelvira.AplicationServices;

using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace Renlelia
{
    /// <summary>
    /// Owns the form once constructed: Dispose disposes it as well.
    /// </summary>
    public class RealModify : IDisposable
    {
        string regpath;
        Form fr;

        public RealModify(string root, Form frm)
        {
            // The handlers are attached here, so the object must be created before the form loads
            // for the saved layout to be applied.
            frm.Load += new EventHandler(OnLoad);
            frm.FormClosed += new FormClosedEventHandler(OnClosed);
            regpath = root;
            fr = frm;
        }

        private void OnLoad( object sender, EventArgs e )
        {
            try
            {
                if (fr != null && !String.IsNullOrEmpty(regpath))
                {//Позиция
                    // Centered forms are placed by Windows Forms, so their saved position is
                    // neither read nor written.
                    if (fr.StartPosition != FormStartPosition.CenterScreen && fr.StartPosition != FormStartPosition.CenterParent)
                    {
                        string pos = regpath + "\\Position";
                        RegistryKey regkey = Registry.CurrentUser.OpenSubKey( pos );
                        if (regkey != null)
                        {
                            // The casts need the values stored as integers, which is how OnClosed
                            // writes them. A missing value makes the unboxing throw, and the catch
                            // ends the load.
                            fr.Left = (Int32)regkey.GetValue("X");
                            fr.Top = (Int32)regkey.GetValue("Y");
                            regkey.Close();
                        }
                    }

                    //width height
                    if (fr.FormBorderStyle != FormBorderStyle.Fixed3D && fr.FormBorderStyle != FormBorderStyle.FixedDialog && fr.FormBorderStyle != FormBorderStyle.FixedSingle)
                    {//размеры
                        string formSize = regpath + "\\Size";
                        RegistryKey regkey = Registry.CurrentUser.OpenSubKey(formSize);
                        if (regkey != null)
                        {
                            // Size is restored only for resizable borders, the same check used
                            // when saving.
                            fr.Width = (Int32)regkey.GetValue("Width");
                            fr.Height = (Int32)regkey.GetValue("Height");
                            regkey.Close();
                        }
                    }

                    //проход по контейнерам
                    if (fr.Controls.Count > 0)
                    {
                        // Root is null, so top-level keys start with "_"; for example, a splitter
                        // named split1 on the form stores "_split1_Dist".
                        ReadPropsControls(fr.Controls, null);
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        private void ReadPropsControls(Control.ControlCollection ctrs, string root)
        {
            foreach ( Control ctrl in ctrs )
            {
                // A control tagged with the string "NoAutoPos" is skipped together with all its
                // children, so splitters nested under it are not restored.
                if (ctrl.Tag != null && ctrl.Tag is String && (ctrl.Tag as String) == "NoAutoPos")
                    continue;

                //Создаем строку  регистрации
                string reg = root + "_" + ctrl.Name;
			
			    // The type must match exactly, so classes derived from SplitContainer are not
			    // handled.
			    if ( ctrl.GetType( ) == typeof( SplitContainer ) )
			    {
                    RegistryKey regkey = Registry.CurrentUser.OpenSubKey(regpath + "\\Splitters");
				    // A missing Splitters key throws. OnLoad's catch then ends the whole walk, for
				    // example on the first load, before any close has saved the key.
				    if ( regkey == null )
				        throw new Exception( "Ошибка в реестре");
				
                    try
                    {
                        SplitContainer splitter = (SplitContainer)ctrl;
                        // Each value falls back to the current state when it is absent. A
                        // collapsed flag of 1 collapses its panel, but 0 never expands one.
                        splitter.SplitterDistance = (Int32?)regkey.GetValue(reg + "_Dist") ?? ((SplitContainer)ctrl).SplitterDistance;
                        Int32 collapsed1 = (Int32?)regkey.GetValue(reg + "_Panel1Collapsed") ?? 0;
                        Int32 collapsed2 = (Int32?)regkey.GetValue(reg + "_Panel2Collapsed") ?? 0;
				
						if( collapsed1 == 1 )
							((SplitContainer)ctrl).Panel1Collapsed = true;
						
						if( collapsed2 == 1 )
							((SplitContainer)ctrl).Panel2Collapsed = true;
					 }
					 finally
					 {
						regkey.Close( );
					 }
				 }

                 //Проверяем наличие контейнерных контролов
                 Control.ControlCollection controls = ctrl.Controls;
                 // The recursion passes the extended key; for example, split2 inside a container
                 // named pnl gets "_pnl_split2".
                 if (controls.Count > 0)
                         ReadPropsControls(controls, reg);
            }
        }


        private void OnClosed( object sender, FormClosedEventArgs e )
        {
            try
            {
                if (fr != null && !String.IsNullOrEmpty(regpath))
                {
                    if (fr.StartPosition != FormStartPosition.CenterScreen && fr.StartPosition != FormStartPosition.CenterParent)
                    {
                        //Позиция
                        string pos = regpath + "\\Position";
                        RegistryKey regkey = Registry.CurrentUser.CreateSubKey( pos );
                        if (regkey != null)
                        {
                            // For a minimized form RestoreBounds is stored instead of the
                            // minimized window's location, so the form reopens where it was before
                            // minimizing.
                            regkey.SetValue("X", fr.WindowState == FormWindowState.Minimized ? fr.RestoreBounds.X : fr.Location.X);
                            regkey.SetValue("Y", fr.WindowState == FormWindowState.Minimized ? fr.RestoreBounds.Y : fr.Location.Y);
                            regkey.Close();
                        }
                    }

                    //width height
                    if (fr.FormBorderStyle != FormBorderStyle.Fixed3D
                        && fr.FormBorderStyle != FormBorderStyle.FixedDialog
                        && fr.FormBorderStyle != FormBorderStyle.FixedSingle)
                    {
                        //размеры
                        string formSize = regpath + "\\Size";
                        RegistryKey regkey = Registry.CurrentUser.CreateSubKey(formSize);
                        if (regkey != null)
                        {
                            // Width and height follow the same rule, so a minimized window's size
                            // is never saved.
                            regkey.SetValue("Width", fr.WindowState == FormWindowState.Minimized ? fr.RestoreBounds.Width : fr.Width);
                            regkey.SetValue("Height", fr.WindowState == FormWindowState.Minimized ? fr.RestoreBounds.Height : fr.Height);
                            regkey.Close();
                        }
                    }

                    //проход по контейнерам
                    if (fr.Controls.Count > 0)
                    {
                        // Unlike the read walk, this one skips no control, so splitters under
                        // NoAutoPos controls are still saved.
                        WritePropsControls(fr.Controls, null);
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        private void WritePropsControls(Control.ControlCollection ctrs, string root)
        {
            foreach (Control ctrl in ctrs)
            {
                //Создаем строку  регистрации
                string reg = root + "_" + ctrl.Name;
			
			    if ( ctrl.GetType( ) == typeof( SplitContainer ) )
			    {
                    // CreateSubKey opens or creates the key, so splitter values are saved even on
                    // the first close.
                    RegistryKey regkey = Registry.CurrentUser.CreateSubKey(regpath + "\\Splitters");
                    if (regkey != null)
				    {
					  regkey.SetValue( reg + "_Dist", ((SplitContainer)ctrl).SplitterDistance );
					  regkey.SetValue( reg + "_Panel1Collapsed", ((SplitContainer)ctrl).Panel1Collapsed ? 1 : 0 );
					  regkey.SetValue( reg + "_Panel2Collapsed", ((SplitContainer)ctrl).Panel2Collapsed ? 1 : 0 );
					
					  regkey.Close( );
				    }
				}
					
				//Проверяем наличие контейнерных контролов
                Control.ControlCollection controls = ctrl.Controls;
                if (controls.Count > 0)
                    WritePropsControls(controls, reg);
            }
        }
        #region IDisposable

        public void Dispose()
        {
            // Disposing this object also disposes the form passed to the constructor.
            if (fr != null) fr.Dispose();

            GC.SuppressFinalize(this);
        }
        ~RealModify()
        {
        }
        #endregion
    }
}
