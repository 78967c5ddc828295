using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Pelvira.WinForms
{
    /// <summary>
    /// Saves form position, size and SplitContainer splitter distances under HKCU\root when the
    /// form closes, and restores them on Load. Position is skipped for centred start positions, and
    /// size is skipped for fixed border styles.
    /// </summary>
    public class RealModify : IDisposable
    {
        private string regpath;
        private Form fr;
        
        public RealModify(string root,Form frm)
        {
            frm.Load += new EventHandler(OnLoad);
            frm.FormClosed += new FormClosedEventHandler(OnClosed);
            regpath = root;
            fr = frm;
        }

        #region Методы инициализации свойств формы из реестра
        //Метод загрузки свойств формы из реестра
        void OnLoad(object sender, EventArgs e)
        {
            try
            {
                // Если форма не открыта и регистр не задан, пропускаем прогрузку свойств формы
                if (fr != null && !String.IsNullOrEmpty(regpath))
                {
                    //Если стили формы не выбраны на автопозицию
                    if (fr.StartPosition != FormStartPosition.CenterScreen && fr.StartPosition != FormStartPosition.CenterParent)
                    {
                        //смещение формы
                        String kname = regpath + @"\Position";
                        RegistryKey rkey = Registry.CurrentUser.OpenSubKey(kname);
                        if (rkey != null)
                        {
                            // Values are unboxed as int, matching the int values written on close.
                            // Any failure ends the rest of the restore silently through the catch
                            // below.
                            fr.Left = (int)rkey.GetValue("X");
                            fr.Top = (int)rkey.GetValue("Y");
                        }
                    }
                    //Если стили формы не запрещают её перемещение
                    if (fr.FormBorderStyle != FormBorderStyle.Fixed3D
                            && fr.FormBorderStyle != FormBorderStyle.FixedDialog
                            && fr.FormBorderStyle != FormBorderStyle.FixedSingle)
                    {
                        //размер формы
                        String kname = regpath + @"\Size";
                        RegistryKey rkey = Registry.CurrentUser.OpenSubKey(kname);
                        if (rkey != null)
                        {
                            fr.Width = (int)rkey.GetValue("Width");
                            fr.Height = (int)rkey.GetValue("Height");
                        }
                    }
                    //Если есть элементы управления формы
                    if (fr.Controls.Count != 0)
                    {
                        ReadPropsControls(fr.Controls, null);
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        //Рекурсивная функция обхода элементов управления формы для прогрузки их свойств
        private void ReadPropsControls(Control.ControlCollection ctrs, String root)
        {
            foreach (Control ctr in ctrs)
            {
                //имя ключа - дерево элементов
                String name = root + "_" + ctr.Name;
                //Если элемент управления является Splitter'ом
                if (ctr.GetType() == typeof(SplitContainer))
                {
                    RegistryKey skey = Registry.CurrentUser.OpenSubKey(regpath + @"\Splitters");
                    // A missing Splitters key throws, and OnLoad's catch then skips all remaining
                    // controls.
                    if (skey == null)
                        throw new Exception(@"Ошибка в реестре");
                    //Считываем его свойство "положение границы" из реестра
                    ((SplitContainer)ctr).SplitterDistance = (int)skey.GetValue(name + "_Dist");
                    // The container is laid out after (Mono lays out nested containers late and
                    // sizes the first panel to the distance even when the second is collapsed), so
                    // that a container in it has its size when its own distance is restored.
                    ctr.PerformLayout();
                }

                //Если имеет дочерние элементы, выполняем рекурсию
                Control.ControlCollection inct = ctr.Controls;
                if (inct.Count != 0) ReadPropsControls(inct, name);
            }
        }

        #endregion 
        #region Методы выгрузки свойств формы и её элементов управления

        //Метод выгрузки свойств формы и ссылок на элементы управления формы
        private void OnClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Если форма не открыта и регистр не задан, пропускаем выгрузку свойств формы
                if (fr != null && !String.IsNullOrEmpty(regpath))
                {
                    //Если стили формы не выбраны на автоположение
                    if (fr.StartPosition != FormStartPosition.CenterScreen && fr.StartPosition != FormStartPosition.CenterParent)
                    {
                        //Смещение формы
                        String kname = regpath + @"\Position";
                        // CreateSubKey opens the key or creates it, so the first close sets up the
                        // layout.
                        RegistryKey rkey = Registry.CurrentUser.CreateSubKey(kname);
                        if (rkey != null)
                        {
                            rkey.SetValue("X", (fr.WindowState == FormWindowState.Minimized ? fr.RestoreBounds.Location : fr.Location).X);
                            rkey.SetValue("Y", (fr.WindowState == FormWindowState.Minimized ? fr.RestoreBounds.Location : fr.Location).Y);
                        }
                    }
                    //Если стили формы не запрещают её перетаскивание (FormBorderStyle.Fixed3D и т.д.)
                    if (fr.FormBorderStyle != FormBorderStyle.Fixed3D
                            && fr.FormBorderStyle != FormBorderStyle.FixedDialog
                            && fr.FormBorderStyle != FormBorderStyle.FixedSingle)
                    {
                        //размер
                        String kname = regpath + @"\Size";
                        RegistryKey rkey = Registry.CurrentUser.CreateSubKey(kname);
                        if (rkey != null)
                        {
                            rkey.SetValue("Width", fr.WindowState == FormWindowState.Minimized ? fr.RestoreBounds.Width : fr.Width);
                            rkey.SetValue("Height", fr.WindowState == FormWindowState.Minimized ? fr.RestoreBounds.Height : fr.Height);
                        }
                    }
                    //Если на форме есть элементы управления
                    if (fr.Controls.Count != 0)
                    {
                        WritePropsControls(fr.Controls, null);
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        //Рекурсивная функция обхода элементов управления для выгрузки их свойств
        private void WritePropsControls(Control.ControlCollection ctrs, String root)
        {
            foreach (Control ctr in ctrs)
            {
                //имя ключа - дерево элементов
                String name = root + "_" + ctr.Name;
                //если встретился Splitter
                if (ctr.GetType() == typeof(SplitContainer))
                {
                    RegistryKey skey = Registry.CurrentUser.CreateSubKey(regpath + @"\Splitters");
                    if (skey != null)
                        //выгружаем в реестр
                        skey.SetValue(name + "_Dist", ((SplitContainer)ctr).SplitterDistance);
                }
                //Если имеет дочерние элементы, выполняем рекурсию
                Control.ControlCollection inct = ctr.Controls;
                if (inct.Count != 0) WritePropsControls(inct, name);
            }
        }
        #endregion
        /// <summary>
        /// Disposes the form passed to the constructor, so this helper owns that form.
        /// </summary>
        public void Dispose()
        {
            if(fr != null)
            {
                fr.Dispose();
            }
            GC.SuppressFinalize(this);
        }
        ~RealModify()
        {
            
        }
    }
}
