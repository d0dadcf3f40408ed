/*
 * Base for components that fill in stage progress on the server. Subclasses implement Execute and
 * SendCheckStageInfo. The shared _SendSetStageInfo coroutine posts a "set" stage request for one
 * area and stage with a score of 1, under the hard or the normal score key depending on isHard. It
 * then polls every frame until the response parses. SendSetStageInfo waits for that coroutine and
 * then calls its callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Renvotor.DebugTool;

namespace Obnedor
{
    public abstract class FillStageBase : MonoBehaviour
    {
        public abstract IEnumerator Execute(StageInfo stageInfo, int area, int maxArea, Action<bool> callback);

        protected IEnumerator SendSetStageInfo(int area, int stage, bool isHard, Action callback)
        {
            yield return StartCoroutine(_SendSetStageInfo(area, stage, isHard));
            if (callback != null) callback();
        }

        protected IEnumerator _SendSetStageInfo(int area, int stage, bool isHard)
        {
            // If the indicator times out, a timeout popup appears whose action quits the
            // application.
            Indicator.SetCallback(delegate ()
            {
                Indicator.OpenTimeOutPopup(false, delegate () { Application.Quit(); });
            });
            Indicator.ResetTimeOut();
            bool isFinish = false;
            Dictionary<string, object> param = new Dictionary<string, object>
                {
                    { "area", area },
                    { "stage", stage },
                    { isHard ? "score_hard" : "score", 1 }
                };
            // Only for this connection type does the communication layer switch its debug flag on
            // before the request.
            if (CommonManager.GetInstance().type == ConnectionType.FillStageBase_ResetTimeOut)
            {
                CommunicationUtil.isDebug = true;
            }

            CommunicationUtil.StageInfo(delegate (MFRequestData result)
                {
                    try
                    {
                        // The parsed result is not kept. Building it only checks that the response
                        // is valid; if it throws, the error popup is shown and isFinish stays
                        // false.
                        new StageInfo(result);
                        isFinish = true;
                    }
                    catch (ArgumentException exception)
                    {
                        PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                        DeviceConsole.Log("-SH-:Exception " + exception);
                        Indicator.Stop();
                    }
                    catch (Exception exception)
                    {
                        PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                        DeviceConsole.Log("-SH-:Exception " + exception);
                        Indicator.Stop();
                    }
                }, "set", CommunicationUtil.CreateParam(param), true);

            // After an error isFinish never becomes true, so the coroutine keeps waiting while the
            // error popup's action quits the application.
            while (!isFinish)
            {
                yield return new WaitForSeconds(0);
            }

            yield return null;
        }
	    
		protected abstract IEnumerator SendCheckStageInfo(int area, int endStage, int count);
	}
}
