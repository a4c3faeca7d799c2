/*
 * Shows a star-rating popup for the current lesson. OnRate lights stars up to the tapped index and
 * saves "lessonId,stars" under DEFINESchool.JSON_ENERGY in PlayerPrefs. OnSend sends the rating
 * through APIRequest and destroys the popup whatever the result, deleting the saved entry only on
 * success. Closing before rating sends the default rating; closing after rating just destroys the
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

namespace QuanoLio
{
    public class PanelVoteEnergy : MonoBehaviour
    {
        [SerializeField] private Sprite _spStarON;
        [SerializeField] private Sprite _spStarOFF;
        [SerializeField] private List<Image> _stars;
        /// <summary>
        /// A zero-based star index, so the default is sent as 5 stars.
        /// </summary>
        private int _starDefault = 4;
        private bool _hasVote;
        private string valSaveLocal = string.Empty;

        //-- Event Button
        public void OnClose()
        {
            if (_hasVote)
            {
                Destroy(this.gameObject);
            }
            else
            {
                OnSend();
            }
        }

        public void OnRate(int _starNum)
        {
            _hasVote = true;
            for (int i = 0; i < _stars.Count; i++)
            {
                // Tapping index 2 lights stars 0, 1 and 2, which is saved and sent as 3.
                _stars[i].sprite = i <= _starNum ? _spStarON : _spStarOFF;
            }

            _starDefault = _starNum;

            // The rating is saved before any send, so it stays in PlayerPrefs if the request
            // fails.
            valSaveLocal = string.Format("{0},{1}", DataManager.Instance.jalnenixKeyInt.idLesson, _starDefault + 1);

            PlayerPrefs.SetString(DEFINESchool.JSON_ENERGY, valSaveLocal);
        }

        public void OnSend()
        {
            //-- Update energy rate          
            APIRequest.instance.TaskUpdateEnergyVote(DataManager.Instance.jalnenixKeyInt.idLesson.ToString(), (_starDefault + 1).ToString(), isDone =>
            {
                if (isDone)
                {
                    PlayerPrefs.DeleteKey(DEFINESchool.JSON_ENERGY);
                    Destroy(this.gameObject);
                }
                else
                {
                    Destroy(this.gameObject);
                }
            }).Forget();
        }
    }
}
