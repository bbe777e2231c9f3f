/*
 * Shows and hides the achievement panel by playing one animation clip forward or backward, and
 * registers itself with the GUI manager on init. Showing plays the clip from its start at its base
 * speed. Hiding plays it from its end at the negated speed. After the panel closes, a coroutine
 * waits until the animation stops and the panel is no longer opened, and only then runs the base
 * hide.
 */
using System.Collections;
using System.Collections.Generic;
using Service;
using UnityEngine;

public class GuiAchievementManager : GuiWindowManagerPanel {

	private GameModes   _mode = GameModes.None;
	private AnimationState _as;
	private float _baseSpeed;
	public bool isPlaying;

	public GuiAchievementManager() : base() {
		
	}

	public override UITypes uiType {
		get { return UITypes.Achievement; }
	}

	public void Update()
	{
		isPlaying = this.targetWindow.animation.isPlaying;
	}

	protected override void _Init() {
		base._Init();
		GuiService.instance.guiManager.guiAchievementManager = this;
		_as = targetWindow.animation["panel.achievement.show"];
		// The speed is captured once, so the reversal in _CustomHide and the restore in
		// _CustomShow both use the original magnitude.
		_baseSpeed = _as.speed;
	}

	protected override void _CustomShow() {
		base._CustomShow();
		_as.speed = _baseSpeed;
		_as.time = 0f;
		targetWindow.animation.Play();
	}

	protected override void _CustomHide() {
		_as.speed = -_baseSpeed;
		_as.time = _as.length;
		targetWindow.animation.Play();
	}

	protected override void _CustomCloseAfterHide() {
		base._CustomCloseAfterHide();
		StartCoroutine(_HideOnCompleteAnimation(targetWindow.animation));
	}

	private IEnumerator _HideOnCompleteAnimation(Animation anim) {
		while(anim.isPlaying || isOpened)
			yield return null;
		base._CustomHide();
	}

}
