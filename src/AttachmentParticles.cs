/*
 * Replays an attachment's shot effects. It stops the looping particle group, emits one particle
 * from each burst emitter, then starts the group again.
 */
using UnityEngine;

public class AttachmentParticles : MonoBehaviour
{
	public ShootingParticlesData particlesForAttachment;

	public void EmitShootingEffects()
	{
		particlesForAttachment.particlesPlays.Stop();
		foreach (var groupEmitter in particlesForAttachment.particlesEmmits)
		{
			groupEmitter.Emit(1);
		}

		particlesForAttachment.particlesPlays.Play();
	}
}
