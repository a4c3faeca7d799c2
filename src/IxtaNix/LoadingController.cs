/*
 * Requests the user profile as a coroutine on Start and posts HOME_LOADING_PROFILE_SUCCESS with
 * true or false, which HomeUIManager turns into the home panel or a network error.
 */
using UnityEngine;

namespace IxtaNix
{
    public class LoadingController : MonoBehaviour
    {
        private void Start()
        {
            InitData();
        }

        private void InitData()
        {
            StartCoroutine(APIRequest.instance.ApiProfileUser((_isDone) =>
            {
                if (_isDone)
                {
                    EventDispatcherExtension.PostEvent(this, EventID.HOME_LOADING_PROFILE_SUCCESS, true);
                }
                else
                {
                    EventDispatcherExtension.PostEvent(this, EventID.HOME_LOADING_PROFILE_SUCCESS, false);
                }
            }));
        }
    }
}
