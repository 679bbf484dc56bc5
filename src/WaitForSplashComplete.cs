/*
 * Holds the start-up until the splash screen is over and cloud sign-in has been resolved, then
 * turns on the listed objects, opens the curtains and hides the progress display. splashComplete
 * moves from -1 to a non-negative value when Unity's splash ends or a timeout passes. Sign-in is
 * resolved by the Cloud event handlers or by a countdown that treats it as failed. Each handler
 * unsubscribes both events, so only the first result is handled.
 */
using System.Collections.Generic;
using Trollpants.CloudOnce;
using UnityEngine;

public class WaitForSplashComplete : Singleton<WaitForSplashComplete>
{
	public int splashComplete = -1;//-1 not splashed, 0-2 loading progress, 1-splash done, 2-forced completed
	public bool processedSplash = false;
	public float splashForceTimeOut = 5f;

	public Animator curtainAnimator;

	public List<GameObject> turnOnafterSplash = new List<GameObject> ();

	public Camera cam;
	public bool signedInHandled = false;

	public float loginForceTimeOutInitial = 20f;
	public float loginForceTimeOut = 20f;

	public Renderer display;
   	
	// Use this for initialization
	void Start ()
	{
		signedInHandled = false;
		splashComplete = -1;
		processedSplash = false;


		float fov = cam.fieldOfView;
		// Takes the field of view as a horizontal angle and sets the vertical one that gives it at
		// this aspect: degrees to radians, tangent divided by aspect, then back to degrees.
		float fovRad = fov * Mathf.Deg2Rad;
		// Example: 60 degrees at aspect 0.5625 gives tan 30 of 0.577, divided by 0.5625 is 1.026,
		// atan is 45.76, so the vertical field of view becomes about 91.5 degrees.
		float halfTan = Mathf.Tan (fovRad * 0.5f) / cam.aspect ;
		float newFovRad = Mathf.Atan (halfTan) * 2f;
		cam.fieldOfView = newFovRad * Mathf.Rad2Deg;


		// Handlers are attached before Initialize, so a result raised during initialisation is
		// still caught.
		Cloud.OnSignedInChanged += SignInChangedHandler;
		Cloud.OnSignInFailed += SignInFailedHandler;
				
		Singleton<StartProgressManager>.Instance.SetProgressText ("Initialising cloud save");
		Cloud.Initialize (true, true, true);
	}

	// Update is called once per frame
	void Update ()
	{
		// The splash timeout runs down every frame from Start, whatever the splash state.
		splashForceTimeOut -= Time.deltaTime;
		
			// While Unity's splash is still showing, waiting continues until the default 5 second
			// timeout forces completion.
			if (splashComplete < 0) {			
				if (!Application.isShowingSplashScreen) {
					splashComplete = 1;					
				} else if (splashForceTimeOut <= 0) {
					splashComplete = 2;				
				}
			} else {

			// The sign-in countdown starts only after the splash is done and stops once sign-in
			// has been handled.
			if (loginForceTimeOut > 0 && !signedInHandled) {
					loginForceTimeOut -= Time.deltaTime;		
				
					// After 2 seconds the label reads Signing in. In the last five seconds it adds
					// the remaining whole seconds, rounded up, so 4.2 shows as 5.
					if ((loginForceTimeOutInitial - loginForceTimeOut) > 2){
						Singleton<StartProgressManager>.Instance.SetInitialiseText("Signing in");
					}
					int secs = Mathf.CeilToInt(loginForceTimeOut);
					if (secs < 6){		
						Singleton<StartProgressManager>.Instance.SetInitialiseText("Signing in "+secs.ToString());
					}
			
					// On timeout, cloud login is marked failed, the failure handler runs so that
					// signedInHandled becomes true, and a failure message is kept for 3 seconds
					// with the pulse stopped.
					if (loginForceTimeOut <= 0) {
						Singleton<SaveManager>.Instance.cloudLoginFailed = true;
						SignInChangedHandler(false);//false
						Singleton<StartProgressManager>.Instance.SetInitialiseText("Sign in failed!\nUsing local save", 3f, true);
					}
			}
		}
				//-----------------------------
				if (signedInHandled && !processedSplash && (splashComplete >= 0) && (curtainAnimator != null)) {

						// Runs once, guarded by processedSplash. It needs both splash completion
						// and a handled sign-in, and it never proceeds without a curtainAnimator.
						foreach (GameObject go in turnOnafterSplash) {
								if (go != null) {
										go.SetActive (true);
								}
						}

						curtainAnimator.SetTrigger ("OpenCurtains");
						processedSplash = true;
						Singleton<StartProgressManager>.Instance.HideProgress ();
				}
	}
	void SignInChangedHandler(bool signedIn){
		if (signedIn) {
			Singleton<StartProgressManager>.Instance.SetProgressText ("Sign in OK");
		} else {
			Singleton<StartProgressManager>.Instance.SetProgressText ("Sign in Failed");
		}
		signedInHandled = true;
		// Unsubscribing both events keeps a later sign-in change from rewriting the progress text.
		Cloud.OnSignedInChanged -= SignInChangedHandler;
		Cloud.OnSignInFailed -= SignInFailedHandler;
		
	}
	void SignInFailedHandler(){
		Singleton<StartProgressManager>.Instance.SetProgressText ("Sign in Failed...");
		signedInHandled = true;
		Cloud.OnSignedInChanged -= SignInChangedHandler;
		Cloud.OnSignInFailed -= SignInFailedHandler;
	}
}
