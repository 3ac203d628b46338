/*
 * Drives an orbit camera around a movable pivot. Pointer drags (OnPointerDrag) and the
 * auto-rotation branch of Update move the camera transform and write cameraTargetPos. LateUpdate
 * then calls UpdateCamera, which eases pivot and camera toward their targets, puts the camera
 * currentZoom units from the pivot along the pivot-to-camera ray, and applies the pitch and height
 * limits. Zoom comes from mouse scroll or a two-finger pinch, or eases toward targetZoom while
 * isZoomingToGroup is set by the Set…Zoom methods; that flag blocks drags and defers clamp-mode
 * changes from SetClampMove. While currentSpline is set, the camera target follows the spline
 * instead and the zoom ray is skipped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityStandardAssets.CinematicEffects;

public class CameraLogic:MonoBehaviourSingleton<CameraLogic>
{
    public List<BezierSpline> splines = new List<BezierSpline>();
    /// <summary>
    /// A negative speed makes splineTimer fall, and Mathf.Repeat wraps it back into 0..1, so the
    /// spline is run backwards, one full loop every 4 seconds.
    /// </summary>
    public float splineSpeed = -1f/4f;

    public Texture2D shot;

    public RenderTexture rtexture;

    [HideInInspector]
    public Vector2 renderSize = new Vector2(512,384);

    public Camera renderTextCamera;

    float splineTimer = 0f;
    public BezierSpline currentSpline = null;

    /// <summary>
    /// Auto-rotation speed in degrees per second grows by 1 each second up to this cap, and starts
    /// only after idleTimer has counted down.
    /// </summary>
    float maxAutoRotationSpeed = 5;
    float idleTimer = 0;
    float autoRotationSpeed = 0;

    public bool forceAutoRotate = false;

    /// <summary>
    /// isClampMove is body mode: pitch is held between minAngleBody and maxAngleBody, and the pivot
    /// slides between pivotBack and pivotFront. lateClampMove holds the mode to apply once a group
    /// zoom ends, and minClampMove is the lowest world height allowed for the camera.
    /// </summary>
    bool isClampMove = true;
    bool lateClampMove = true;
    float minClampMove = 1;

    public Transform carPivot;
    public Transform pivotBack;
    public Transform pivotFront;
    public Transform cameraPivot;
    public Camera mainCamera;

    float rotationAmount;
    float maxRotationAmount = 10;
    float rotationSpeed = 180;

    /// <summary>
    /// Used only when not clamped: looking down (euler x below 180) the pitch must stay under 80,
    /// and looking up it must stay above 290, that is -70 degrees.
    /// </summary>
    float maxAngleEngine = 80;
    float minAngleEngine = 290;
    float maxAngleBody = 70;
    float minAngleBody = 4;

    Transform pivot;
    Transform mainCamTransf;
    Vector3 savedPivotTargetPos;
    Vector3 savedCamerTargetPos;
    Vector3 pivotTargetPos;
    Vector3 cameraTargetPos;
    float pivotLerpSpeed = 8;
    public Vector3 bodyPivotPos = new Vector3(0,1,0);

    private bool isZoomingToGroup;
    /// <summary>
    /// maxZoom is the lower and minZoom the upper bound of the camera distance, as used in
    /// Mathf.Clamp(currentZoom, maxZoom, minZoom); by default that is 4 to 5.
    /// </summary>
    private float currentZoom = 4f;
    private float maxZoom = 4.0f;
    private float minZoom = 5f;
    private float targetZoom = 4f;
    private float zoomSpeed = 110;
    private GameLogic gamelogic;

    void Awake ()
    {
        gamelogic = GameLogic.Instance;
        pivot = carPivot;
        pivotTargetPos = pivot.transform.position;
        mainCamTransf = mainCamera.transform;
        cameraTargetPos = mainCamTransf.position;
        GameInput.PointerDrag += OnPointerDrag;
        // Stores the starting targets so ResetTargetCamera can return to them.
        SaveTargetCamera();
    }
    private void OnPointerDrag(Vector2 previousPosition, Vector2 currentPosition, int pointerID)
    {
        if (isZoomingToGroup) return;

        // Orbiting happens when there is no carBrinenex, or when it reports a touch with no dirt
        // selected.
        if (!gamelogic.carBrinenex || (!gamelogic.carBrinenex.selectedDirt && gamelogic.carBrinenex.isTouch))
        {
            rotationAmount += Mathf.Abs(currentPosition.x - previousPosition.x) + Mathf.Abs(currentPosition.y - previousPosition.y);
            // Normalised by screen size, so a drag across the full width turns the camera by
            // rotationSpeed (180 degrees) times the elevation factor below.
            float dX = (currentPosition.x - previousPosition.x) / Screen.width;
            float dY = (currentPosition.y - previousPosition.y) / Screen.height;

            // Maps the angle between the camera and cameraPivot rotations to 0..1: equal rotations
            // pick pivotBack, 180 degrees picks pivotFront, and 90 degrees picks the midpoint.
            float currDelta = Quaternion.Angle(mainCamera.transform.rotation, cameraPivot.rotation) / 180f;


            if (isClampMove)
            {
                var tp = Vector3.Lerp(pivotBack.position, pivotFront.position, currDelta);
                pivot.position = tp;
                pivotTargetPos = tp;
            }
            Vector3 camPivotHorizonPos = new Vector3(pivot.position.x, mainCamTransf.position.y, pivot.position.z);

            float pivotCameraDistance = Vector3.Distance(pivot.position, mainCamTransf.position);
            float horizontalCameraDistance = Vector3.Distance(camPivotHorizonPos, mainCamTransf.position);
            // Horizontal distance over full distance is the cosine of the elevation, so yaw slows
            // as the camera rises; at 60 degrees above the pivot it is halved.
            float cameraDeltaRotationSpeed = horizontalCameraDistance / pivotCameraDistance;

            mainCamTransf.RotateAround(pivot.position, pivot.up, dX * rotationSpeed * cameraDeltaRotationSpeed);

            // The target pitch is taken before the LookAt calls change the angles; dragging upward
            // (positive dY) lowers it.
            var targetAngle = mainCamTransf.localEulerAngles.x - dY * rotationSpeed;
            // Each transform faces the other, so pivot.right lies across the view and the pitch
            // rotations below turn the camera straight up or down.
            pivot.LookAt(mainCamTransf);
            mainCamTransf.LookAt(pivot);

            if (isClampMove)
            {
                // When both pitches lie within 4..70 degrees this equals dY*rotationSpeed;
                // otherwise the move stops at the bound, e.g. current 60 and target 90 give 60 -
                // 70 = -10.
                var diffangle = Mathf.Clamp(mainCamTransf.localEulerAngles.x, minAngleBody, maxAngleBody) - Mathf.Clamp(targetAngle, minAngleBody, maxAngleBody);
                mainCamTransf.RotateAround(pivot.position, pivot.right, diffangle);
                // Keeps the camera at or above minClampMove in world height.
                if (mainCamTransf.position.y < minClampMove)
                {
                    mainCamTransf.position = new Vector3(mainCamTransf.position.x, Mathf.Max(mainCamTransf.position.y, minClampMove), mainCamTransf.position.z);
                }
            }
            else if (mainCamTransf.eulerAngles.x < 180 && targetAngle < maxAngleEngine)
            {
                // In unclamped mode the pitch step is applied only while the target stays inside
                // the allowed range for the current half.
                mainCamTransf.RotateAround(pivot.position, pivot.right, dY * rotationSpeed);
            }
            else if (mainCamTransf.eulerAngles.x > 180 && targetAngle > minAngleEngine)
            {
                mainCamTransf.RotateAround(pivot.position, pivot.right, dY * rotationSpeed);
            }
            // Writes the dragged position back as the target so the easing in UpdateCamera does
            // not pull the camera back to where it was.
            cameraTargetPos = mainCamTransf.position;
        }
    }

    void LateUpdate()
    {
        UpdateCamera();
    }

    void Update()
    {
        if (isZoomingToGroup)
        {
            // Eases toward targetZoom at rate 5 per second and snaps once within 0.01; the clamp
            // mode deferred by SetClampMove is applied at that moment.
            currentZoom = Mathf.Lerp(currentZoom, targetZoom, Time.deltaTime * 5f);
            if (Mathf.Abs(currentZoom - targetZoom) < 0.01f)
            {
                isZoomingToGroup = false;
                currentZoom = targetZoom;
                isClampMove = lateClampMove;
            }
        }
        else
        {
            if (Application.isEditor || (!Application.isEditor && !Application.isMobilePlatform))
            {
                // Scrolling up lowers currentZoom, which moves the camera closer; the result is
                // kept within the current zoom bounds.
                currentZoom -= Input.mouseScrollDelta.y * Time.deltaTime * 5f;
                currentZoom = Mathf.Clamp(currentZoom, maxZoom, minZoom);
            }
            if ((Application.isMobilePlatform) && Input.touchCount == 2)
            {
                // Store both touches.
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);
                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - GameInput.FixedTouchDelta(touchZero);
                Vector2 touchOnePrevPos = touchOne.position - GameInput.FixedTouchDelta(touchOne);
                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Find the difference in the distances between each frame.
                float deltaMagnitudeDiff = (prevTouchDeltaMag - touchDeltaMag)/Screen.height;
                currentZoom += deltaMagnitudeDiff * Time.deltaTime * zoomSpeed;
                if (!isZoomingToGroup)
                { 
                    currentZoom = Mathf.Clamp(currentZoom, maxZoom, minZoom);
                }
                rotationAmount = maxRotationAmount;
            }
        }
        if (currentSpline)
        {
            splineTimer += splineSpeed * Time.deltaTime;
            // Keeps the timer in 0..1, e.g. -0.01 becomes 0.99.
            splineTimer = Mathf.Repeat(splineTimer, 1);
            cameraTargetPos = currentSpline.GetPoint(splineTimer);
        }
        else
        if (PersistenceData.Instance.SaveData.CameraRotate && PersistenceData.Instance.SaveData.isTutorialCompleted && !isZoomingToGroup
            && (!gamelogic.carBrinenex || (gamelogic.carBrinenex && !gamelogic.carBrinenex.selectedDirt && !gamelogic.carBrinenex.isTouch)))
        {
            // Rotates after the idle countdown ends, or at once when forceAutoRotate is set.
            if (idleTimer <= 0 || forceAutoRotate)
            {
                if (autoRotationSpeed < maxAutoRotationSpeed)
                {
                    autoRotationSpeed += Time.deltaTime * 1;
                }
                var currDelta = Quaternion.Angle(mainCamera.transform.rotation, cameraPivot.rotation) / 180f;
                if (isClampMove)
                {
                    var tp = Vector3.Lerp(pivotBack.position, pivotFront.position, currDelta);
                    pivot.position = tp;
                    pivotTargetPos = tp;
                }
                mainCamTransf.transform.RotateAround(pivot.transform.position, Vector3.down, Time.deltaTime * autoRotationSpeed);
                cameraTargetPos = mainCamTransf.position;
            }
            else
            {
                idleTimer -= Time.deltaTime;
            }
        }
        else
        {
            // Any blocking condition resets the countdown to 5 seconds and drops the speed to
            // zero, so rotation ramps up again from rest (unless forced).
            if (idleTimer < 5 && !forceAutoRotate)
            {
                idleTimer = 5;
            }
            if(autoRotationSpeed > 0 && !forceAutoRotate)
            {
                autoRotationSpeed = 0;
            }
        }
    }

    public void UpdateCamera()
    {
        float dt = Time.deltaTime;
        // The clamp keeps the lerp factor dt*8 between 0.128 and 0.32 per frame, so frame spikes
        // or very high frame rates do not change the easing much.
        dt = Mathf.Clamp(dt, 0.016f, 0.04f);
        // In clamp mode the pivot is placed directly by drags and auto-rotation and is not eased
        // here.
        if (isClampMove)
        {

        }
        else
        {
            pivot.position = Vector3.Lerp(pivot.position, pivotTargetPos, dt * pivotLerpSpeed);
        }
        mainCamTransf.position = Vector3.Lerp(mainCamTransf.position, cameraTargetPos, dt * pivotLerpSpeed);

        if (currentSpline == null)
        {
            // Sets the camera exactly currentZoom units from the pivot along its current
            // direction; skipped on a spline so the spline points are kept.
            var ray = new Ray(pivot.position, mainCamTransf.position - pivot.position);
            mainCamTransf.position = ray.GetPoint(currentZoom);
        }

        mainCamTransf.LookAt(pivot);
        pivot.LookAt(mainCamTransf);

        if (isClampMove)
        {
            var cameraPitch = mainCamTransf.localEulerAngles.x;
            if (cameraPitch > maxAngleBody)
            {
                // Moves back at most 0.5 degrees per frame, so a pitch of 75 returns to 70 over 10
                // frames.
                float delta = Mathf.Min(cameraPitch - maxAngleBody,0.5f);
                mainCamTransf.RotateAround(pivot.position, pivot.right, delta);
                // Storing the corrected position stops the next frame's lerp from undoing the
                // correction.
                cameraTargetPos = mainCamTransf.position;
            }
            if (cameraPitch < minAngleBody)
            {
                // Same as above below the lower bound, with steps of at most -0.5 degrees.
                float delta = Mathf.Max(cameraPitch - minAngleBody, -0.5f);
                mainCamTransf.RotateAround(pivot.position, pivot.right, delta);
                cameraTargetPos = mainCamTransf.position;
            }
            if (mainCamTransf.position.y < minClampMove)
            {
                mainCamTransf.position = new Vector3(mainCamTransf.position.x, Mathf.Max(mainCamTransf.position.y, minClampMove), mainCamTransf.position.z);
                cameraTargetPos = mainCamTransf.position;
            }
        }
    }

    public void ResetTargetCamera()
    {
        // UpdateCamera then eases the camera and pivot (the pivot only when unclamped) toward the
        // saved targets.
        cameraTargetPos = savedCamerTargetPos;
        pivotTargetPos = savedPivotTargetPos;
    }

    public void SaveTargetCamera()
    {
        savedCamerTargetPos = cameraTargetPos;
        savedPivotTargetPos = pivotTargetPos;
    }

    public void SetPivotPos(Vector3 selection, bool hard = false, bool offset = false)
    {
        // Moves the camera target by the same offset as the pivot so angle and distance stay the
        // same: pivot (0,0,0) to (1,0,0) moves a camera at (0,2,-4) to (1,2,-4).
        cameraTargetPos = mainCamTransf.position + (selection - pivot.position);
        pivotTargetPos = selection + (offset ? bodyPivotPos : Vector3.zero);
        if (hard)
        {
            // Snaps the pivot at once. Without it, in clamp mode UpdateCamera never eases the
            // pivot toward pivotTargetPos.
            pivot.position = pivotTargetPos;
        }
    }

    public void SetGroupCameraZoom(string groupName)
    {
        // The engine range is 0.5..3 and keeps the current distance when it fits, e.g. 4 becomes
        // 3.
        if (groupName.Equals("EngineContainer"))
        {
            targetZoom = currentZoom;
            maxZoom = 0.5f;
            minZoom = 3f;
            Debug.Log(targetZoom);
            targetZoom = Mathf.Clamp(targetZoom, maxZoom, minZoom);
        }
        else if (groupName.Equals("BodyContainer"))
        {
            maxZoom = 3f;
            minZoom = 5.5f;
            targetZoom = currentZoom;
            targetZoom = Mathf.Clamp(targetZoom, maxZoom, minZoom);
        }
        else if (groupName.Contains("DecalDirt"))
        {
            // A dirt decal zooms to a fixed 1 within 0.8..1.5.
            targetZoom = 1f;
            maxZoom = 0.8f;
            minZoom = 1.5f;
            targetZoom = Mathf.Clamp(targetZoom, maxZoom, minZoom);
        }
        else
        {
            // Any other group uses the range 3..5 with target 4.
            maxZoom = 3f;
            minZoom = 5f;
            targetZoom = 4f;
        }

        // Starts the easing in Update; drags and manual zoom are ignored until it finishes.
        isZoomingToGroup = true;
        Debug.Log("SetGroupCameraZoom " + groupName);
    }

    public void SetEngineElementCameraZoom()
    {
        // Only ever zooms in: 2.5 becomes 1, while 0.7 stays 0.7.
        targetZoom = Mathf.Min(currentZoom, 1f);
        isZoomingToGroup = true;
    }

    public void SetTargetCameraPos(Vector3 pos)
    {
        cameraTargetPos = pos;
    }
    public void SetTargetCameraZoom(float InTargetZoom)
    {
        // The bounds widen to include the requested value: 8 gives a range of 0.3..8 with target
        // 8, and 0.1 gives 0.1..5.
        maxZoom = InTargetZoom < 0.3f ? InTargetZoom : 0.3f;
        minZoom = InTargetZoom > 5f ? InTargetZoom : 5f;
        targetZoom = Mathf.Clamp(InTargetZoom, maxZoom, minZoom);

        isZoomingToGroup = true;
    }

    public void SetSpline(BezierSpline newSpline)
    {
        if (newSpline)
        {
            splineTimer = 0;
            currentSpline = newSpline;
        }
        else
        {
            splineTimer = 0;
            currentSpline = null;
            // Taking the real distance keeps the zoom ray from making the camera jump when spline
            // mode ends.
            currentZoom = (mainCamTransf.position - pivot.position).magnitude;
            targetZoom = currentZoom;
        }
    }

    public void SetRenderSettings(bool isEngine)
    {
        // Acts on Camera.main, not on renderTextCamera: the engine view turns tone mapping off and
        // lowers reflections to 0.75.
        TonemappingColorGrading tonemapping = Camera.main.GetComponent<TonemappingColorGrading>();
        if (isEngine)
        {
            tonemapping.enabled = false;
            RenderSettings.reflectionIntensity = 0.75f;
        }
        else
        {
            tonemapping.enabled = true;
            RenderSettings.reflectionIntensity = 1f;
        }
    }

    public void SetClampMove(bool val)
    {
        // During a group zoom, turning clamping off applies at once, while turning it on waits in
        // lateClampMove until the zoom ends.
        if (!isZoomingToGroup)
        {
            lateClampMove = val;
            isClampMove = val;
        }
        else
        {
            if(!val)
            {
                isClampMove = false;
            }
            lateClampMove = val;
        }
    }

    //renders the car with the render camera and saves it to a file
    public void ScreenCarToFile(string fName)
    {
        // Each call renders with its own file name, even two in one frame.
        StartCoroutine(RenderToTexture(fName));
    }

    /// <summary>
    /// Turns on the render camera, waits for the end of the frame, then renders renderSize pixels
    /// into a new ARGB32 texture and writes it as a PNG to persistentDataPath/fileName. rtexture
    /// and shot are replaced on each call.
    /// </summary>
    public IEnumerator RenderToTexture(string fileName)
    {  
        renderTextCamera.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();

        Vector2 size = renderSize;
        // Creates a new RenderTexture on each call and destroys it once the file is written.
        rtexture = new RenderTexture((int)size.x,(int)size.y,32,RenderTextureFormat.ARGB32);
        rtexture.useMipMap = false;
        rtexture.antiAliasing = 1;
        RenderTexture.active = rtexture;
        renderTextCamera.targetTexture = rtexture;
        shot = new Texture2D((int)size.x,(int)size.y, TextureFormat.ARGB32, false);
        renderTextCamera.Render( );
        // ReadPixels reads from RenderTexture.active, so this must run before active is cleared
        // below.
        shot.ReadPixels(new Rect(0, 0, size.x,size.y),0, 0,false);
        shot.Apply( );
        RenderTexture.active = null;
    	shot.Apply();
    	byte[] bytes = shot.EncodeToPNG( );
    	File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, bytes);
        renderTextCamera.gameObject.SetActive(false);
        renderTextCamera.targetTexture = null;
        // Releases both textures made by this call once the file is written.
        Destroy(rtexture);
        Destroy(shot);
      
      	Debug.Log("CarSPRITE CREATED");
      	yield return null;
    }
}
