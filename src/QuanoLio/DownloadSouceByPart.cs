/*
 * Connects one lesson part to a DataGameMapper and feeds its outcome into DEFINESchool's shared
 * state. InitData reuses a mapper that already matches the part id, code, gender and flow, or it
 * creates, registers and starts a new one; either way the same two handlers are attached. A
 * success adds one to DEFINESchool._totalPartLoaded, which StartDownloadAllSource waits on. An
 * error only sets DEFINESchool.isDownloadError.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace QuanoLio
{
    public class DownloadSouceByPart
    {
        
        private int mCurrentPartID = -1;
        private PartResourcesStatus currentPartResourcesStatus;

        public void InitData(int _idPart)
        {
            mCurrentPartID = _idPart;
            currentPartResourcesStatus = LessonAndPartIdentity.partIdentity.Find(part => part.partIdentity == mCurrentPartID);
            // A reused mapper is not started again here. The part is counted when that mapper
            // reports success to the handler registered below.
            if (DataGameMapper.IsInstanceExists(mCurrentPartID, currentPartResourcesStatus.currentPartCode, currentPartResourcesStatus.currentGender, currentPartResourcesStatus.currentFlow))
            {
                var instAvailable = DataGameMapper.GetInstanceByPartId(mCurrentPartID,currentPartResourcesStatus.currentPartCode, currentPartResourcesStatus.currentGender, currentPartResourcesStatus.currentFlow);
                instAvailable.RegisterDownloadError(OnDownloadError);
                instAvailable.RegisterDownloadSuccess(OnDownloadSuccess);
            }
            else
            {
                var instNew = new DataGameMapper();
                // The callbacks are attached before StartNewData runs, so a result it reports
                // before its first await still reaches them.
                instNew.AddInstance(instNew);
                instNew.RegisterDownloadError(OnDownloadError);
                instNew.RegisterDownloadSuccess(OnDownloadSuccess);
                instNew.StartNewData(mCurrentPartID).Forget();
            }
        }

        public void DownloadIntro(int _idPart)
        {
            IntroGamesController.GetGameDatasByPart(_idPart).Forget();
        }

        private void OnDownloadError(string content, int code, string errorString)
        {
            DEFINESchool.isDownloadError = true;
        }

        private void OnDownloadSuccess(string content, int code, string errorString)
        {
            DEFINESchool._totalPartLoaded += 1;
        }
    }
}
