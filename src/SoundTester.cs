/*
 * A sound test: on start it calls So.und.playSound with explosionSound and So.und.playBGMusic with
 * bgSound. On a new touch or when A is released, it picks explosionSound or rocketSound.
 */
using UnityEngine;

public class SoundTester : MonoBehaviour
{

    public AudioClip explosionSound;
    public AudioClip rocketSound;

    void Start()
    {
        So.und.playSound(explosionSound);

        So.und.playBGMusic(bgSound, 1, true);
    }

    public AudioClip bgSound;

    void Update()
    {
        bool tapped = false;

        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                Debug.Log("playing sound");

                tapped = true;
                break;
            }
        }
        if (tapped || Input.GetKeyUp(KeyCode.A))
        {
            // Range(0, 100) gives 0 to 99, so even and odd each come up half the time.
            if (Random.Range(0, 100) % 2 == 0)
            {
                So.und.playSound(explosionSound);
            }
            else
            {
                So.und.playSound(rocketSound);
            }
        }
    }
}
