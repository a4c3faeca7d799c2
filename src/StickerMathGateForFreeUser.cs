/*
 * Checks the birth year typed into the free-user gate of the sticker math flow, then loads the
 * free-user math scene. The accepted age range comes from config as "min-max" and is written into
 * RemindLessonsForFreeUser's static bounds before the test. The verify step it stores is 6 when
 * the age is inside the range and 5 when it is outside.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class StickerMathGateForFreeUser : FreeUserMathGate
{
    protected override void CheckYear()
    {
        // Runs only once exactly four characters have been entered.
        if (ipfYear.text.Length == 4)
        {
            //Check Year old
            int nam_sinh = 0;
            int nam_nay = DateTime.Now.Year;
            // Text that does not parse leaves the year at 0, so the age becomes the current year
            // number.
            int.TryParse(ipfYear.text, out nam_sinh);
            int tuoi_user = nam_nay - nam_sinh;
            string rangeAge = DataManager.Instance.jalnenixConfigAPI.rangeVerifyAgeFreeUserMathNew;
            if (!string.IsNullOrEmpty(rangeAge))
            {
                // For example, "4-10" sets minAge to 4 and maxAge to 10. A part that does not
                // parse leaves that bound unchanged, and with no dash only minAge is updated.
                string[] tempArrAgeLimit = rangeAge.Split('-');
                if (int.TryParse(tempArrAgeLimit[0], out int temMinAge))
                {
                    RemindLessonsForFreeUser.minAge = temMinAge;
                }
                if (tempArrAgeLimit.Length > 1 && int.TryParse(tempArrAgeLimit[1], out int temMaxAge))
                {
                    RemindLessonsForFreeUser.maxAge = temMaxAge;
                }
            }
            // Both bounds are inclusive: with "4-10", ages 4 and 10 both pass.
            if (tuoi_user >= RemindLessonsForFreeUser.minAge && tuoi_user <= RemindLessonsForFreeUser.maxAge)
            {
                RemindLessonsForFreeUser.verifyStep = 6; //Setup Verify xong
            }
            else
            {
                RemindLessonsForFreeUser.verifyStep = 5;
            }
            ShowTextYearConfirm();

            // A waiting indicator covers the popup canvas for 0.15 s, then the same scene loads
            // whichever verify step was set.
            WaitingCycle.WaitingForResponse(PanelStickerMath.instance.GetCanvasPopupTransform());
            //delay
            TaskUtil.Delay(this, () =>
            {
                WaitingCycle.HideCycle();
                Define.loadScene(Define.SCENE_MATH_MHBL_FREE_USER);
            }, .15f);
        }
    }
}
