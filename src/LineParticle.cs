/*
 * Animates the listed sprites as streaks sliding from x 8 to x -22 in an endless loop while this
 * component is enabled. Each sprite runs its own HOTween sequence, named by its instance ID so
 * that it can be killed on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;

public class LineParticle : MonoBehaviour {

    public List<tk2dSprite> particleList = new List<tk2dSprite>();

    float leftX = -22.0f;
    float rightX = 8.0f;

    void OnEnable()
    {
        StartAnimation();
    }

    void OnDisable()
    {
        StopAnimation();
    }


    public void StartAnimation()
    {
        for (int i = 0; i < particleList.Count; i++)
        {
            InitPosition(particleList[i].gameObject);
            StartTween(particleList[i].gameObject, i);
        }
    }


    public void StopAnimation()
    {
        for (int i = 0; i < particleList.Count; i++)
        {
            StopTween(particleList[i].gameObject);
        }
    }


    void InitPosition(GameObject obj)
    {
        obj.transform.localPosition = new Vector3(0, obj.transform.localPosition.y, -0.5f);
    }


    void StopTween(GameObject obj)
    {
        HOTween.Kill(obj.GetInstanceID().ToString());
    }


    void StartTween(GameObject particle, int index)
    {
        particle.transform.localPosition = new Vector3(rightX, particle.transform.localPosition.y, -0.5f);
        // Random.Range with int arguments excludes the maximum, so this picks one of
        // particle_line01 to particle_line04.
        particle.GetComponent<tk2dSprite>().spriteName = string.Format("particle_line0{0}", Random.Range(1, 5));
        float scale = Random.Range(5.0f, 15.0f);
        particle.transform.localScale = new Vector3(scale, 1, 1);
        // Staggers the start by list index: sprite 3 waits 0.3 s before moving, and this delay
        // comes back on every restart.
        float interval = index * 0.1f;
        float duration = Random.Range(0.4f, 0.6f);

        // On completion the sequence calls StartTween again, which re-rolls the frame, width and
        // speed, so the loop runs until StopTween kills it by this ID.
        Sequence mySequence = new Sequence(new SequenceParms().Id(particle.GetInstanceID().ToString()).OnComplete(() =>
        {
            StartTween(particle, index);
        }));

        mySequence.Insert(interval,
            HOTween.To(particle.transform, duration, new TweenParms().Prop("localPosition",
                new Vector3(leftX, particle.transform.localPosition.y, particle.transform.localPosition.z)).Ease(EaseType.Linear)));
        mySequence.Play();
    }

}
