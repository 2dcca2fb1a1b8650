/*
 * Drives a FootStepAudio helper each frame from input and CharacterController speed, marking it as
 * moving and choosing walk or run.
 */
using UnityEngine;

public class PlayerFootStepSoundManager : MonoBehaviour 
{
    FootStepAudio m_footStepAudioPlayer;

    public AudioClip[] m_footStepClips;

    CharacterController controller;

    void Start() 
    {
        m_footStepAudioPlayer = new FootStepAudio(m_footStepClips, this.gameObject);
        controller = GetComponent<CharacterController>();
    }

    void Update() 
    {
        UpdateSounds();
        m_footStepAudioPlayer.Update();
    }

    void UpdateSounds()
    {
        // Moving needs both axis input and nonzero controller velocity, so pushing into a wall
        // counts as stopped.
        if(Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
        {
            if(controller.velocity.magnitude>0)
            {
                m_footStepAudioPlayer.moving = true;

                if(Mathf.Abs(Input.GetAxis("Vertical")) > 0 && Mathf.Abs(Input.GetAxis("Vertical")) > 0)
                {
                    // Sprinting backwards, or strafing with no vertical input, leaves currentSpeed
                    // at its previous value.
                    if (Input.GetButton("Sprint"))
                    {
                        if(Input.GetAxis("Vertical")>0)
                        {
                            m_footStepAudioPlayer.currentSpeed = FootStepSpeed.Run;
                        }
                    }
                    else
                    {
                        m_footStepAudioPlayer.currentSpeed = FootStepSpeed.Walk;
                    }
                }
                // Returning here skips the reset to not moving below.
                return;
            }
        }
        m_footStepAudioPlayer.moving = false;
    }

}
