using System;
using ryCommon;

namespace LiveUpdate
{
    public class belvoLin
    {
        public belvoLin(string url)
        {
            // Every new belvoLin adds another handler to the one shared static instance, so
            // constructing several means several dialogs may be requested per check.
            clsUpdateInfo.myLiveUpdate.OnUpdateComplete += new clsLiveUpdate.UpdateHandler(OnUpdateComplete);
            clsUpdateInfo.myLiveUpdate.UpdateUrl = url;
        }

        public bool CheckUpdate()
        {
            clsUpdateInfo.myLiveUpdate.StartLiveUpdate();
            return true;
        }

        void OnUpdateComplete(UpdateInfo e)
        {
            // Only one update dialog may be open at a time. If enumerating OpenForms throws, the
            // exception is swallowed and a new dialog is shown anyway.
            try
            {
                //先判断是否已经打开更新窗口                
                for (int i = 0; i < System.Windows.Forms.Application.OpenForms.Count; i++)
                {
                    if (System.Windows.Forms.Application.OpenForms[i] is frmUpdate)
                    {
                        //如果已经打开了更新窗口，那么当前就不用再打开了。
                        return;
                    }
                }
            }
            catch
            {
                //这里是为了了防止可能在子线程中进行。
            }

            LiveUpdate.frmUpdate wUpdate = new LiveUpdate.frmUpdate();
            wUpdate.OnAppExit += new OnAppExit(Frm_OnAppExit);
            wUpdate.SetUpdateInfo(e);
            // ShowDialog blocks this handler until the dialog closes.
            wUpdate.ShowDialog();
        }
        public event OnAppExit OnAppExit;
        /// <summary>
        /// Relays the dialog's exit request to whoever subscribed to this object.
        /// </summary>
        private void Frm_OnAppExit(object sender, EventArgs e)
        {
            if (OnAppExit != null)
            {
                OnAppExit(sender, e);
            }
        }
    }

    /// <summary>
    /// Holds the single clsLiveUpdate shared by belvoLin and the dialogs, so the URL and
    /// SettingPath set here are the ones they read.
    /// </summary>
    class clsUpdateInfo
    {
        /// <summary>
        /// 更新信息;
        /// </summary>
        public static clsLiveUpdate myLiveUpdate = new clsLiveUpdate(null);
    }
}
