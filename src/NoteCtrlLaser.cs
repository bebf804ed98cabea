/*
 * Runs one laser hazard through states that only move forward: an alert mesh shown in two colours,
 * then a beam that follows a list of timed points, then a fade before the object is disabled.
 * Start links each point to the next one and spawns the beam. Update compares
 * GameCtrl.currentJusticeSec with the alert times and point times to choose the state, blends
 * position and width within the current segment, and calls Scorer.OnDamage while the player's x
 * lies under the beam. DestroyNote disables the object and Revive resets its state so the laser
 * can run again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MagicArsenal;
using UnityEngine;

public class NoteCtrlLaser : NoteControllerBase
{
	/// <summary>
	/// Needs at least one point, since index 0 is read without a check. The Scorer is found by the
	/// GameObject name "Scorer", so an object with that name must exist in the scene.
	/// </summary>
	private void Start()
	{
		this.enterTimer = 0f;
		this.leaveTimer = this.leaveDuration;
		this.currentPointIndex = 0;
		this.lastPointIndex = this.laserPoints.Count - 1;
		this.pointPassed = new bool[this.laserPoints.Count];
		// Each point's end values (NextTime, NextStartX, NextEndX, NextSize) are taken from the next point's start
		// values, so segments join without gaps. The last point ends on its own values, so its
		// segment holds still.
		for (int i = 0; i < this.pointPassed.Length; i++) {
			this.pointPassed[i] = false;
			if (i == this.pointPassed.Length - 1) {
				this.laserPoints[i].NextTime = this.laserPoints[i].Time;
				this.laserPoints[i].NextStartX = this.laserPoints[i].StartX;
				this.laserPoints[i].NextEndX = this.laserPoints[i].EndX;
				this.laserPoints[i].NextSize = this.laserPoints[i].Size;
			} else if (i < this.pointPassed.Length - 1) {
				this.laserPoints[i].NextTime = this.laserPoints[i + 1].Time;
				this.laserPoints[i].NextStartX = this.laserPoints[i + 1].StartX;
				this.laserPoints[i].NextEndX = this.laserPoints[i + 1].EndX;
				this.laserPoints[i].NextSize = this.laserPoints[i + 1].Size;
			}
		}
		this.currentXbegin = this.laserPoints[0].StartX;
		this.currentXend = this.laserPoints[0].EndX;
		this.currentSize = this.laserPoints[0].Size;
		// The beam is a separately instantiated object with no parent; DestroyNote calls
		// RemoveBeam on it.
		this.beam = UnityEngine.Object.Instantiate<GameObject>(this.magicLaser).GetComponent<MagicBeamStatic>();
		this.beamScale = new Vector3(this.laserPoints[0].Size, 1f, 1f);
		this.scorer = GameObject.Find("Scorer").GetComponent<Scorer>();
	}	
	
	private void Update()
	{
		// Once destroyed, nothing runs until Revive clears the flag.
		if (this.isDestroy) {
			return;
		}
		// States advance only forward: alpha at alertAlphaSec, beta at alertBetaSec, firing at
		// enterDuration before the first Time, then segments, then leaving.
		if (!this.isFiring) {
			if (this.isAlertingBeta) {
				// Firing begins enterDuration before the first point's Time so the beam can widen
				// before the pattern starts.
				if (this.laserPoints[0].Time - this.enterDuration <= GameCtrl.currentJusticeSec) {
					this.alertObject.SetActive(false);
					this.isFiring = true;
					this.beam.SpawnBeam(this.laserPoints[0].StartX, this.laserPoints[0].EndX, this.laserPoints[0].SpriteLevel);
					// Width starts at 0 on the first firing frame; the enter ramp grows it.
					this.beam.UpdateLaser(this.laserPoints[0].EndX + this.laserPoints[0].StartX, this.laserPoints[0].EndX, 0f);
					this.scorer.FireLaser(this.laserPoints[0].EndX);
				} else {
					// Scrolls the alert texture by deltaTime, so the speed does not depend on
					// frame rate.
					this.alertRenderer.material.mainTextureOffset += new Vector2(Time.deltaTime * KANGEKI.LASER_ALERT_SPEED, 0f);
				}
			} else if (this.isAlertingAlpha) {
				if (this.alertBetaSec <= GameCtrl.currentJusticeSec) {
					this.isAlertingBeta = true;
					this.AlertBeta();
				} else {
					this.alertRenderer.material.mainTextureOffset += new Vector2(Time.deltaTime * KANGEKI.LASER_ALERT_SPEED, 0f);
				}
			} else if (this.alertAlphaSec <= GameCtrl.currentJusticeSec) {
				this.isAlertingAlpha = true;
				this.AlertAlpha();
			}
		} else if (this.isFiring) {
			if (this.isLeaving) {
				// Leaving lasts leaveDuration past the last point's Time. leaveTimer only counts
				// down in this state, so leaveRatio falls from 1 toward 0.
				if (this.laserPoints[this.lastPointIndex].Time + this.leaveDuration <= GameCtrl.currentJusticeSec) {
					this.DestroyNote();
				} else {
					this.leaveTimer -= Time.deltaTime;
					float leaveRatio = this.leaveTimer / this.leaveDuration;
					this.beam.LeaveLaser(this.laserPoints[this.lastPointIndex].EndX + this.laserPoints[this.lastPointIndex].StartX, this.laserPoints[this.lastPointIndex].EndX, this.laserPoints[this.lastPointIndex].Size * 0.24f, leaveRatio);
				}
			} else if (this.currentPointIndex <= this.lastPointIndex) {
				float startSec = this.laserPoints[this.currentPointIndex].Time;
				float endSec = this.laserPoints[this.currentPointIndex].NextTime;
				float currentJusticeSec = GameCtrl.currentJusticeSec;
				// Fraction of the current segment elapsed. For example, Time 4, NextTime 6 and a
				// current time of 5 give 0.5.
				float progress = Mathf.Clamp((currentJusticeSec - startSec) / (endSec - startSec), 0f, 1f);
				// Before the first point's Time, the beam holds point 0's position while
				// enterTimer grows its width from zero.
				if (this.laserPoints[0].Time > GameCtrl.currentJusticeSec) {
					if (this.enterTimer != this.enterDuration) {
						this.enterTimer = Mathf.Min(this.enterTimer + Time.deltaTime, this.enterDuration);
					}
					this.beam.UpdateLaser(this.laserPoints[0].EndX + this.laserPoints[0].StartX, this.laserPoints[0].EndX, this.laserPoints[0].Size * 0.24f * (this.enterTimer / this.enterDuration));
				} else if (startSec <= currentJusticeSec) {
					// Past the segment's end, the beam takes the end values exactly instead of
					// blending.
					if (endSec <= currentJusticeSec) {
						this.currentXbegin = this.laserPoints[this.currentPointIndex].NextStartX;
						this.currentXend = this.laserPoints[this.currentPointIndex].NextEndX;
						this.currentSize = this.laserPoints[this.currentPointIndex].NextSize;
					} else {
						// Linear blend by segment progress. For example, StartX 0, NextStartX 2 and progress
						// 0.25 give 0.5.
						this.currentXbegin = this.laserPoints[this.currentPointIndex].StartX + (this.laserPoints[this.currentPointIndex].NextStartX - this.laserPoints[this.currentPointIndex].StartX) * progress;
						this.currentXend = this.laserPoints[this.currentPointIndex].EndX + (this.laserPoints[this.currentPointIndex].NextEndX - this.laserPoints[this.currentPointIndex].EndX) * progress;
						this.currentSize = this.laserPoints[this.currentPointIndex].Size + (this.laserPoints[this.currentPointIndex].NextSize - this.laserPoints[this.currentPointIndex].Size) * progress;
					}
					if (this.enterTimer != this.enterDuration) {
						this.enterTimer = Mathf.Min(this.enterTimer + Time.deltaTime, this.enterDuration);
					}
					// Width scales with enterTimer's share of enterDuration. For example, halfway
					// through the ramp gives half of the full width.
					float y = this.currentSize * (0.1775f * KANGEKI.FIELD_GLOBAL_WIDTH) * (this.enterTimer / this.enterDuration);
					this.beam.UpdateLaser(this.currentXend + this.currentXbegin, this.currentXend, y);
					if (!Scorer.IsInvincible() && !GameCtrl.options.Invincible) {
						// Called before playerXtwo is read; its return value is not used.
						PlayerCtrl.GetPlayerX();
						// The hit test uses currentXend as the beam's x. For example, Size 2 with
						// a NoteWidthUnit of 4 gives a half width of 0.5, so a beam at 1 covers
						// 0.5 to 1.5. Damage is dealt on every frame the player stays inside, at
						// point 0's SpriteLevel plus one.
						float halfWidth = this.currentSize / Chart.NoteWidthUnit;
						if (PlayerCtrl.ToTwo(this.currentXend - halfWidth) <= PlayerCtrl.playerXtwo && PlayerCtrl.playerXtwo <= PlayerCtrl.ToTwo(this.currentXend + halfWidth)) {
							this.scorer.OnDamage(this.laserPoints[0].SpriteLevel + 1, true);
						}
					}
					// At most one segment advances per frame, and only after that frame has drawn
					// and tested the segment's end. Moving past lastPointIndex switches to
					// leaving.
					if (endSec <= currentJusticeSec) {
						this.currentPointIndex++;
						if (this.currentPointIndex == this.lastPointIndex + 1) {
							this.isLeaving = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Disables rather than destroys, so Revive can reactivate the same object. The alert may not
	/// exist yet if this runs before the alpha state.
	/// </summary>
	public override void DestroyNote()
	{
		this.beam.RemoveBeam();
		base.gameObject.SetActive(false);
		if (this.alertObject) {
			this.alertObject.SetActive(false);
		}
		this.isDestroy = true;
	}
	
	/// <summary>
	/// Resets the state flags, timers and blended values and spawns a new beam. The Next links made
	/// in Start are kept, and AlertAlpha builds a new alert mesh when the alpha time comes again.
	/// </summary>
	public override void Revive()
	{
		base.gameObject.SetActive(true);
		this.isDestroy = false;
		this.isFiring = false;
		this.isAlertingAlpha = false;
		this.isAlertingBeta = false;
		this.isLeaving = false;
		this.enterTimer = 0f;
		this.leaveTimer = this.leaveDuration;
		this.currentPointIndex = 0;
		for (int i = 0; i < this.pointPassed.Length; i++) {
			this.pointPassed[i] = false;
		}
		this.currentXbegin = this.laserPoints[0].StartX;
		this.currentXend = this.laserPoints[0].EndX;
		this.currentSize = this.laserPoints[0].Size;
		this.beam = UnityEngine.Object.Instantiate<GameObject>(this.magicLaser).GetComponent<MagicBeamStatic>();
	}
	
	private void AlertAlpha()
	{
		// AlertMesh also sets alertRenderer, so it must run before the colour is set.
		this.alertObject = this.AlertMesh();
		this.alertRenderer.material.color = new Color(1f, 0.65f, 0f);
	}

	private void AlertBeta()
	{
		this.alertRenderer.material.color = new Color(1f, 0.2f, 0f);
	}

	/// <summary>
	/// Builds a quad with two corners at the floor depth around the extended line and two at
	/// FIELD_SPACE_MAXZ, centred on StartX + EndX. The quad is parented to this laser, so disabling
	/// the laser hides it too.
	/// </summary>
	private GameObject AlertMesh()
	{
		// Extends the line from StartX to EndX out to the floor depth. For example, StartX 1, EndX 2,
		// LASER_FLOORZ -5 and FIELD_SPACE_MAXZ 10 give x = 2.5.
		Vector3 floorPoint = new Vector3(this.laserPoints[0].EndX + (this.laserPoints[0].EndX - this.laserPoints[0].StartX) * (-KANGEKI.LASER_FLOORZ / KANGEKI.FIELD_SPACE_MAXZ), KANGEKI.LASER_Y, KANGEKI.LASER_FLOORZ);
		// For example, Size 4 with FIELD_GLOBAL_WIDTH 2 gives 0.1.
		float halfWidth = this.laserPoints[0].Size / 10f / KANGEKI.FIELD_GLOBAL_WIDTH / 2f;
		List<Vector3> vertices = new List<Vector3>();
		vertices.Add(new Vector3(floorPoint.x - halfWidth, KANGEKI.LASER_Y, KANGEKI.LASER_FLOORZ));
		vertices.Add(new Vector3(this.laserPoints[0].StartX + this.laserPoints[0].EndX - halfWidth, KANGEKI.LASER_Y, KANGEKI.FIELD_SPACE_MAXZ));
		vertices.Add(new Vector3(this.laserPoints[0].StartX + this.laserPoints[0].EndX + halfWidth, KANGEKI.LASER_Y, KANGEKI.FIELD_SPACE_MAXZ));
		vertices.Add(new Vector3(floorPoint.x + halfWidth, KANGEKI.LASER_Y, KANGEKI.LASER_FLOORZ));
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabAlert);
		gameObject.transform.parent = base.transform;
		Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
		this.alertRenderer = gameObject.GetComponent<MeshRenderer>();
		this.alertRenderer.sortingLayerName = "LaserAlert";
		mesh.SetVertices(vertices);
		mesh.SetTriangles(KANGEKI.TRIANGLES, 0);
		mesh.SetUVs(0, KANGEKI.UV_DEFAULT);
		mesh.RecalculateNormals();
		return gameObject;
	}
	
	[SerializeField]
	private GameObject magicLaser;
	
	/// <summary>
	/// Update treats these as consecutive segments in list order.
	/// </summary>
	public List<BulletNote> laserPoints;
	
	[SerializeField]
	private GameObject prefabAlert;
	private MagicBeamStatic beam;
	private GameObject alertObject;
	
	/// <summary>
	/// The alert times are in the same seconds as GameCtrl.currentJusticeSec. The beta time is
	/// checked only after the alpha state has begun.
	/// </summary>
	public float alertAlphaSec;

	public float alertBetaSec;
	
	private bool[] pointPassed;
	private int currentPointIndex;
	private int lastPointIndex;
	
	public bool isAlertingAlpha;
	private bool isAlertingBeta;
	private bool isFiring;
	private bool isLeaving;
	public bool isDestroy;
	private MeshRenderer alertRenderer;
	private GameObject subObjectA;
	private GameObject subObjectB;
	private float fadeDuration = 18f;
	private float leaveDuration = KANGEKI.LASER_LEAVE;

	private float enterDuration = KANGEKI.LASER_ENTER;

	private Vector3 beamScale;
	
	/// <summary>
	/// Current blended beam values, updated on each firing frame from the first point's Time
	/// onward.
	/// </summary>
	public float currentXbegin;

	public float currentXend;

	public float currentSize;

	private float leaveTimer;
	private float enterTimer;
	private Scorer scorer;
}
