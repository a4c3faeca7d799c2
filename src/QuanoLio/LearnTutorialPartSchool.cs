/*
 * Fills a tutorial panel once at Start from APIRequest.instance.dataTutorialSchool.data. With no
 * data, every text is cleared and the PDF button is hidden. Otherwise it shows the week, name,
 * vocabulary and sentence, hides the PDF button when there is no PDF URL, and adds one bullet line
 * per target entry. The buttons open the video or PDF URL outside the app, and back destroys the
 * panel.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuanoLio
{
    public class LearnTutorialPartSchool : MonoBehaviour
    {
        [SerializeField] private TMP_Text _txtWeek;
        [SerializeField] private TMP_Text _txtName;
        [SerializeField] private TMP_Text _txtVocal;
        [SerializeField] private TMP_Text _txtSentense;
        [SerializeField] private Transform _transOKR;
        [SerializeField] private GameObject _OKRPrefab;
        [SerializeField] private GameObject _objPDF;

        #region mono
        void Start()
        {
            ShowData();
        }
        #endregion

        #region Show_UI

        void ShowData()
        {
            if (APIRequest.instance.dataTutorialSchool.data == null)
            {
                _txtWeek.text = "";
                _txtName.text = "";
                _txtVocal.text = "";
                _txtSentense.text = "";
                _objPDF.SetActive(false);
                return;
            }
            _txtWeek.text = APIRequest.instance.dataTutorialSchool.data.week;
            _txtName.text = APIRequest.instance.dataTutorialSchool.data.name;
            _txtVocal.text = APIRequest.instance.dataTutorialSchool.data.vocalbulary;
            _txtSentense.text = APIRequest.instance.dataTutorialSchool.data.sentence;
            // With a PDF URL present, _objPDF keeps whatever active state the prefab gave it; this
            // code only ever hides it.
            if (String.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data.urlPdf))
            {
                _objPDF.SetActive(false);
            }
            ShowOKR();
        }

        private void ShowOKR()
        {
            if (String.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data.target))
            {
                return;
            }
            // For example, a target of "a;b" gives two lines, "- a" and "- b". A trailing ';' adds
            // an empty entry, which shows as a bare "- " line.
            string[] _okr = APIRequest.instance.dataTutorialSchool.data.target.Split(';');
            for (int i = 0; i < _okr.Length; i++)
            {
                // The OKR prefab needs a TMP_Text on its root object; otherwise GetComponent
                // returns null and setting the text throws.
                var _okrNew = Instantiate(_OKRPrefab, _transOKR);
                _okrNew.GetComponent<TMP_Text>().text = "-" + " " + _okr[i];
            }
        }

        #endregion

        #region Click

        public void OnClickBack()
        {
            // Destroys the whole panel, so showing the tutorial again needs a new instance.
            Destroy(gameObject);
        }

        public void OnClickWatchVideo()
        {
            // No tutorial data or an empty URL does nothing.
            if (!String.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data?.urlVideo))
            {
                Application.OpenURL(APIRequest.instance.dataTutorialSchool.data.urlVideo);
            }
        }

        public void OnClickWatchDocument()
        {
            if (!String.IsNullOrEmpty(APIRequest.instance.dataTutorialSchool.data.urlPdf))
            {
                Application.OpenURL(APIRequest.instance.dataTutorialSchool.data.urlPdf);
            }
        }

        #endregion
    }
}
