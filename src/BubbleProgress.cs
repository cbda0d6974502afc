/*
 * Drives a score bar with star markers. Init lays each star out along the bar in proportion to its
 * threshold over the last threshold, and SetProgress fills the bar from the current score. The
 * first time each threshold is met, SetProgress plays that star's fly-in animation and records the
 * star count on the ScoreInfo. A star's effect sprite being active marks that its animation
 * already ran, so Init must reset the effects before a new round. Every star sequence uses the
 * component's instance ID as its id, which lets Init jump any still-playing one to its end.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class BubbleProgress : MonoBehaviour 
{	
    public tk2dProgress scoreProgress;
    public tk2dSprite[] stars;
    public tk2dSprite[] starEffects;  
    public GameObject[] starEffectRoots;
    public ParticleSystem[] starParticle;
    private Bounds bound;
    /// <summary>
    /// Threshold per star, replaced by Init. Its last entry is the full-bar value, and SetProgress
    /// indexes it by star, so it needs at least as many entries as there are stars.
    /// </summary>
    private int[] scores = new int[3];

    public void Init(int[] _scores)
    {
        // A null or empty array returns at once and keeps the previous layout and thresholds.
        if(_scores == null || _scores.Length == 0) return;

        // Running star sequences are jumped to their end state before the layout is reset under
        // them.
        HOTween.Complete(GetInstanceID().ToString());
        // Starting from a zero-size box at the bar's position and growing it to the renderer
        // bounds makes size.x the bar's world width.
        bound = new Bounds(scoreProgress.transform.position, Vector3.zero);
        bound.Encapsulate(scoreProgress.GetComponent<Renderer>().bounds);

        scoreProgress.Percent = 0;
        scores = _scores;

        for(int i = 0; i < stars.Length; i++)
        {
            stars[i].spriteName = "obj_star_empty";
            starEffectRoots[i].transform.localPosition = new Vector3(0, -8, -3f);
            starEffects[i].gameObject.SetActive(false);
            starParticle[i].Stop();

            Vector3 starPos = stars[i].transform.localPosition;
            if(scores[scores.Length - 1] == 0)
            {
                // A last threshold of 0 would divide by zero, so every star is put at the left
                // edge instead.
                starPos.x = - (bound.size.x / 2);
            }
            else
            {
                // Example: thresholds 1000, 2000, 4000 on a bar 8 wide. Star 0 sits at -4 + 0.25 *
                // 8 = -2, and star 2 sits at -4 + 8 = 4, the right end.
                starPos.x = - (bound.size.x / 2) + ((float)scores[i] / (float)scores[scores.Length - 1]) * bound.size.x;
            }            
            stars[i].gameObject.transform.localPosition = starPos;
        }
    }

    public void SetProgress(ScoreInfo scoreInfo)
    {
        int score = scoreInfo.score;
        // Percent is relative to the last threshold, e.g. 3000 of 4000 gives 75, and it keeps
        // rising once the score passes it. A last threshold of 0 is always passed: a full bar.
        scoreProgress.Percent = scores[scores.Length - 1] == 0 ? 100 : ((float)score / (float)scores[scores.Length - 1]) * 100;

        for(int i = 0; i < stars.Length; i++)
        {
            // The loop runs in index order, so star ends as the last met index plus one. With
            // thresholds 1000/2000/4000 and a score of 2500, star is 2.
            if(score >= scores[i])
            {
                // An active effect means the star already animated since Init, so each star
                // animates once per round.
                if( ! starEffects[i].gameObject.activeSelf)
                {
                    AnimationStar(i);
                }
                scoreInfo.star = i + 1;
            }
        }
    }
    
    /// <summary>
    /// The star pops in over 0.5 s with a bouncy scale to 2 and a fade-in. It then flies to its
    /// slot over the next 0.5 s while shrinking to 1 and spinning a full turn. The sound and
    /// particles play at the end.
    /// </summary>
    private void AnimationStar(int index)
    {
        BMSoundHelper.Play(string.Format("play_star{0}", index + 1));
        starEffects[index].gameObject.SetActive(true);
        starEffects[index].transform.localScale = Vector3.zero;
        starEffects[index].color = new Color(1, 1,1, 0);
        Sequence sequence = new Sequence(new SequenceParms()
            .Id(GetInstanceID().ToString())
            .OnComplete(() => 
            {
                BMSoundHelper.Play("play_progress");
                starParticle[index].Play();
            })
        );
        // 별 나타내기
        sequence.Insert(0, HOTween.To(starEffects[index].transform, 0.5f, new TweenParms()
            .Prop("localScale", Vector3.one * 2)
            .Ease(EaseType.EaseOutBounce)
        ));
        sequence.Insert(0, HOTween.To(starEffects[index], 0.5f, new TweenParms()
            .Prop("color", new Color(1,1,1,1))
        ));

        // 별 목표로 이동.
        Vector3[] path = new Vector3[]{
            starEffects[index].transform.position,
            new Vector3(starEffects[index].transform.position.x + 1, starEffects[index].transform.position.y - 0.5f, starEffects[index].transform.position.z),
            stars[index].transform.position + Vector3.back * 1f
        };

        // The path bends through a point 1 right and 0.5 down from the effect and ends 1 unit
        // along -z from the star.
        TweenParms moveParms = new TweenParms()
            .Prop("position", new PlugVector3Path(path, Holoville.HOTween.PathType.Curved));
            
        // The root follows the path while the child effect scales and spins, so the two tweens
        // never fight over one transform.
        sequence.Insert(0.5f, HOTween.To(starEffectRoots[index].transform, 0.5f, moveParms));
        sequence.Insert(0.5f, HOTween.To(starEffects[index].transform, 0.5f, new TweenParms()
            .Prop("localScale", Vector3.one)
        ));
        // A relative -360 only turns the sprite because Beyond360 is set; otherwise a full turn
        // would come out as no rotation.
        sequence.Insert(0.5f, HOTween.To(starEffects[index].transform, 0.5f, new TweenParms()
            .Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, -360), EaseType.Linear, true)
            .Beyond360())

        ));
        sequence.Play();
    }
}
