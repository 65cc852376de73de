/*
 * Shows the HD download status as localized text on a CGuiTextComponent, reading DownloadManager's
 * static fields and current instance every frame. An error message from the downloader takes
 * priority over everything. Otherwise the text follows the instance's ActState, and when no
 * instance exists the static HDModeIsOn and HDDownloadFinished flags pick a closing message.
 */
using System;
using System.Reflection;

using UnityEngine;

[Obfuscation(Exclude = true)]
[RequireComponent(typeof(CGuiTextComponent))]
public class DownloadManagerDisplay : MonoBehaviour
{
    private CGuiTextComponent cacheText;

    public void Awake()
    {
        // A missing text component makes the behaviour destroy itself; cacheText stays null, so
        // Update does nothing in the meantime.
        cacheText = GetComponent<CGuiTextComponent>();
        if (cacheText == null)
        {
            CDralaviaDebug.LogWarning("DownloadManagerDisplay-Component needs CGuiTextComponent!");
            Destroy(this);
            return;
        }
    }
	
	public void Update ()
    {
        if (cacheText != null)
        {
            // This text stays until DownloadManager clears ErrorMessage, which its Update does
            // once its error timer runs out or a later step succeeds.
            if (!String.IsNullOrEmpty(DownloadManager.ErrorMessage))
            {
                cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001076, new System.Object[] { DownloadManager.ErrorMessage });
            }
            else if (DownloadManager.instance != null)
            {
                if (DownloadManager.instance.ActState == DownloadManager.DownloadState.Init)
                {
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001070);
                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.CheckFiles)
                {
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001071);
                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.WaitForCheckFiles)
                {
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001990, new System.Object[] { DownloadManager.instance.CheckProgress.Current, DownloadManager.instance.CheckProgress.Num });

                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.DownloadInit || DownloadManager.instance.ActState == DownloadManager.DownloadState.DownloadFile)
                {
                    // The current file stays in the list until it is unpacked, so the total is
                    // remaining plus finished. With DownloadedCount 2 and ListLength 3 this shows
                    // file 3 of 5, and a LastPercent of 0.456 shows 46.
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001072, new System.Object[] { DownloadManager.instance.DownloadedCount + 1, DownloadManager.instance.ListLength + DownloadManager.instance.DownloadedCount, Mathf.Round(DownloadManager.instance.LastPercent * 100) });
                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.WaitForUnpacking)
                {
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001073, new System.Object[] { DownloadManager.instance.DownloadedCount + 1, DownloadManager.instance.ListLength + DownloadManager.instance.DownloadedCount, Mathf.Round(DownloadManager.instance.UnpackProgress.Percentage * 100) });
                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.DownloadedAll)
                {
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001074);
                }
                else
                {
                    // Covers CopiedAll and Finish, the states between the last unpack and the
                    // instance being destroyed.
                    cacheText.Text = "...";
                }
            }
            else
            {
                // Reached before DownloadManager.Start sets instance and after Finish clears it.
                // HDModeIsOn comes from a marker file found at Init, and HDDownloadFinished comes
                // from a completed run.
                if (DownloadManager.HDModeIsOn)
                {
                    if (DownloadManager.HDDownloadFinished)
                    {
                        cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001077);
                    }
                    else
                    {
                        cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001078);
                    }
                }
                else
                {
                    if (DownloadManager.HDDownloadFinished)
                    {
                        cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001075);
                    }
                    else
                    {
                        cacheText.Text = "--";
                    }
                }
            }
        }
	}
}
