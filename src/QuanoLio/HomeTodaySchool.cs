/*
 * Shows the weekday of the server's current time in a text field once, when the object starts.
 * Start calls ShowData, which converts the config time string into _dt and then fills _txtTime
 * from getDaysOfWeek. The result is not refreshed afterwards, so the label keeps the day that was
 * current at start.
 */
using System;
using TMPro;
using UnityEngine;

namespace QuanoLio
{
    public class HomeTodaySchool : MonoBehaviour
    {
        [SerializeField] private TMP_Text _txtTime;
        private DateTime _dt;
        #region mono

        void Start()
        {
            ShowData();
        }

        #endregion

        #region ShowUI

        private void ShowData()
        {
            // Uses the time from the server config, not the device clock, so the day follows the
            // server's value; with no config loaded the conversion gives the device's time.
            _dt = Define.ConvertStringtoDateTime(APIRequest.instance.dataConfig?.data?.current_time);
            // _txtTime is optional; without it the date is still parsed and stored in _dt, but
            // nothing is shown.
            if (_txtTime)
            {
                _txtTime.text = getDaysOfWeek();
            }
        }

        #endregion

        #region get/set
        /// <summary>
        /// Reads _dt, so ShowData must set it first. Each DayOfWeek value maps to its Vietnamese
        /// weekday label; a Wednesday date, for example, returns "Thứ Tư".
        /// </summary>
        private string getDaysOfWeek()
        {
            string _day = string.Empty;
            switch (_dt.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    _day = "Chủ Nhật";
                    break;
                case DayOfWeek.Monday:
                    _day = "Thứ Hai";
                    break;
                case DayOfWeek.Tuesday:
                    _day = "Thứ Ba";
                    break;
                case DayOfWeek.Wednesday:
                    _day = "Thứ Tư";
                    break;
                case DayOfWeek.Thursday:
                    _day = "Thứ Năm";
                    break;
                case DayOfWeek.Friday:
                    _day = "Thứ Sáu";
                    break;
                case DayOfWeek.Saturday:
                    _day = "Thứ Bảy";
                    break;
            }
            return _day;
        }
        #endregion
    }


}
