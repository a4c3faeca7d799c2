/*
 * On Start it requests the user profile and posts HOME_LOADING_PROFILE_SUCCESS with true or false.
 * Listeners must read the bool argument, since failure posts the same event.
 */
using MATH_JALNENIX;
using UnityEngine;

namespace QuanoLio
{
    public class ProfileRequestController : MonoBehaviour
    {
        private void Start()
        {
            InitData();
        }

        private void InitData()
        {
            StartCoroutine(APIRequest.instance.ApiProfileUser((_isDone) => {
                if(_isDone) {
                    this.PostEvent(EventID.HOME_LOADING_PROFILE_SUCCESS, true);
                }
                else {
                    this.PostEvent(EventID.HOME_LOADING_PROFILE_SUCCESS, false);
                }
            }));
        }
    }
}
