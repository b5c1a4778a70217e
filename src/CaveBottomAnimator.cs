/// <summary>
/// Plays the plant-collect feedback. It fires the destruct particles and the break sound, lifts the
/// plant 0.1 in 0.1 seconds, then chains a slow four-second rise to 0.5 above its starting height.
/// </summary>
public class CaveBottomAnimator : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject Plant;
	public UnityEngine.ParticleSystem DestructEffect;

	public void PlayCollectPlantAnimation()
	{
		DestructEffect.Play(true);
		MusicManager.playSound("plant_break");
		
		var pos = Plant.transform.localPosition;
		LeanTween.moveLocalY(Plant, pos.y + 0.1f, 0.1f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
		{
			LeanTween.moveLocalY(Plant, pos.y + 0.5f, 4.0f).setEase(LeanTweenType.easeInOutSine);
		});
	}
}
