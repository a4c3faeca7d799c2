/*
 * Plays a timed end-of-story celebration when the component starts: the page scales up, a bird
 * flies in and turns happy, and confetti bursts with a sound, after which the next button appears.
 * The waits add up to 3.6 seconds (0.5 + 0.7 + 0.2 + 0.2 + 2).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

namespace QuanoLio
{
    public class FlashCardEndPage : MonoBehaviour
    {
        public GameObject mPinkBird;
        public GameObject mVfx;
        public AudioSource mAudioPlayer;
        public AudioClip mAudio_goodjob;
        public GameObject _btnNext;

        public void Start()
        {
           StartCoroutine(DoShow());
        }

        public IEnumerator DoShow()
        {
            GameObject confetti = Instantiate(UnityEngine.Resources.Load<GameObject>("ConfettiBlastRainbow"), transform);
            // The sorting layer is read from mVfx before it is destroyed two lines later, so the
            // confetti draws in the same layer.
            confetti.GetComponent<ParticleSystemRenderer>().sortingLayerID = mVfx.GetComponent<ParticleSystemRenderer>().sortingLayerID;
            confetti.GetComponent<ParticleSystemRenderer>().sortingOrder =10;
            Destroy (mVfx);

            // Changes sharedMaterial, which affects every renderer using that material, not only
            // the bird.
            mPinkBird.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find("Sprites/Default");
            mPinkBird.SetActive(false);
            // The page starts at 10% size and tweens to full size in 0.15 seconds.
            gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.1f, 0.1f, 1.0f);
            gameObject.SetActive(true);
            gameObject.GetComponent<RectTransform>().DOScale(Vector3.one, 0.15f);
            yield return new WaitForSeconds(0.5f);
            mPinkBird.SetActive(true);
            mPinkBird.GetComponent<Animator>().SetTrigger("fly_1");
            // The 1.5 second move overlaps the trigger changes below, so the bird is still sliding
            // when it turns happy.
            mPinkBird.GetComponent<RectTransform>().DOLocalMoveX(0, 1.5f);

            yield return new WaitForSeconds(0.7f);
            mPinkBird.GetComponent<Animator>().SetTrigger("wait");
            yield return new WaitForSeconds(0.2f);
            mPinkBird.GetComponent<Animator>().SetTrigger("happy");
            // The confetti is moved to the world origin and scaled by 320 before it is played.
            confetti.transform.position = Vector3.zero;
            confetti.transform.localScale = Vector3.one*320;            
            yield return new WaitForSeconds(0.2f);
            confetti.GetComponent<ParticleSystem>().Play();
            mAudioPlayer.PlayOneShot(mAudio_goodjob);

            yield return new WaitForSeconds(2f);
            // The button is only enabled after the confetti is gone, at the end of the sequence.
            Destroy (confetti);

            _btnNext.SetActive(true);
        }
    }
}
