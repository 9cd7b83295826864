/*
 * Drives the magnet HUD button through an active phase, a 75-second recharge and a ready state.
 * StartMagnetCooldown runs CooldownRoutine for QnGame.MAGNET_TIME, which chains into
 * AfterUseCooldown and then OnCooldownFinished. SetStartMagnetValues enters the recharge directly.
 * The coroutines share _cooldown and _paused, and each entry point first stops the stored routines
 * so that a restart does not leave an older chain running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class QnMagnet : QnEvent {
	
	public QnElement _magnetGlow;
	public QnElement _magnetCount;
	public QnElement _magnetImage;
	
	private bool _cooldown = false;
	
	private Coroutine cooldownRoutine;
	private Coroutine afterCooldownRoutine;
	private Coroutine readyGlowRoutine;
	
	private bool _paused = false;
	
	public QnMagnet() {}

	/// <summary>
	/// The glow hint appears on hover only when the magnet is ready.
	/// </summary>
	public override void PointerEnter()
	{
	
		if (_cooldown)
		{
			_magnetGlow.Hide(0f, true);
		}
		else
		{
			_magnetGlow.Show();
		}
	}

	public override void PointerUp(PointerEventData e)
	{
        if (_cooldown)
		{
            TPlainSingleton<QnHudController>.Instance.BlackNotification_Show(TGlobalSingleton<QnGame>.Instance.GetLocalText("magnet_recharging"));
		}
	}
	
	public void StartMagnetCooldown()
	{
		StopMagnetCooldown();
		
		_magnetImage._image.fillAmount = 0;
		_cooldown = true;
		_paused = false;
		
		cooldownRoutine = StartCoroutine(CooldownRoutine(QnGame.MAGNET_TIME));
	}
	
	public void StopMagnetCooldown()
	{
		if(cooldownRoutine != null) StopCoroutine(cooldownRoutine);
		if(afterCooldownRoutine != null) StopCoroutine(afterCooldownRoutine);
		if(readyGlowRoutine != null) StopCoroutine(readyGlowRoutine);
		_cooldown = false;
		_paused = false;
	}
	
	public void SetStartMagnetValues()
	{
		StopMagnetCooldown();
		
		_magnetImage._image.fillAmount = 0;
		_cooldown = true;
		_paused = false;	
		
		afterCooldownRoutine = StartCoroutine(AfterUseCooldown(75f));
	}
	
	public void PauseMagnetCooldown()
	{
		_paused = true;
	}
	
	public void ResumeMagnetCooldown()
	{
		_paused = false;
	}
	
	private IEnumerator CooldownRoutine(float time)
	{
		int cdVal = 5;
		TPlainSingleton<QnHudController>.Instance.ShowMagnetTime();
		// Each pass waits for the end of the frame, so t gains one frame's deltaTime per pass;
		// while paused, that deltaTime is subtracted again, which freezes t.
		for(float t=0f;t<=time;t += Time.deltaTime)
		{
			if(!_paused)
			{

				// Because cdVal starts at 5, the HUD number updates only in the last five seconds,
				// once per whole second: 4.7 seconds left shows 5, and 3.9 shows 4.
				if((int)(time - t) < cdVal)
				{
					cdVal = (int)(time - t) + 1;
					TPlainSingleton<QnHudController>.Instance.UpdateMagnetTime(cdVal);
				}
			}
			else
			{
				t-=Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}
		TPlainSingleton<QnHudController>.Instance.DeactivateMagnet();
		afterCooldownRoutine = StartCoroutine(AfterUseCooldown(75f));
	}
	
	private IEnumerator AfterUseCooldown(float time)
	{
		float start = 0;
		float end = 1;
		
		float cropValue = start;
		
		int cdVal = 5;
		
		for(float t=0f;t<=time;t += Time.deltaTime)
		{
			if(!_paused)
			{
				_magnetImage._image.fillAmount = cropValue;
				// The fill rises linearly from 0 to 1 across the recharge; at t = 30 of 75 it is
				// 0.4.
				cropValue = Mathf.Lerp(start, end, t / time);
				if((int)(time - t) < cdVal)
				{
					cdVal = (int)(time - t) + 1;
					TPlainSingleton<QnHudController>.Instance.UpdateMagnetTime(cdVal);
				}
			}
			else
			{
				t-=Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}
		OnCooldownFinished();
		
	}
	
	private void OnCooldownFinished()
	{
		_magnetImage._image.fillAmount = 1;
		_cooldown = false;
		_paused = false;
		Enable();
		TPlainSingleton<QnHudController>.Instance.DeactivateMagnet();

		readyGlowRoutine = StartCoroutine(_MagnetReadyGlow());
	}
	
	public bool IsOnCooldown()
	{
		return _cooldown;
	}
	
	
	
	private IEnumerator _MagnetReadyGlow()
	{
		// Loops fade in, one second on, fade out and two seconds off until a new cooldown sets
		// _cooldown, which is checked once per cycle.
		while(!_cooldown)
		{
			_magnetGlow.FadeIn(0.3f, 1f, -1f);
			yield return new WaitForSeconds(1f);
			_magnetGlow.FadeOut(0.3f, 0f, -1f, true);
			yield return new WaitForSeconds(2f);
		}
	}

}
