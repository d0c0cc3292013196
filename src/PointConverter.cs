/*
 * Spawns a pool of UI pointer images at a tapped screen point or over a world object, then moves
 * them each frame toward a destination transform and hides each one on arrival. Start adds a
 * trigger circle to the destination and builds the pool. A ClickedPoint call activates and
 * scatters every pooled pointer around the point, then restarts the Animation coroutine, which
 * runs until no pointer is active. PointerData holds the prefab, count, speed and scatter
 * distances these steps share.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PointConverter : MonoBehaviour
{

    public Transform parent;
    public PointerData pointer;

    private float _speeder;
    private bool enable_anim = false;
    public Camera camera;
    public Canvas canvas;
    public AnimationCurve speedAnimationCurve;
    /// <summary>
    /// Filled once by SetObjectPool. The click methods index it up to pointer.numberOfInstances, so
    /// that count must not grow past the pool size built in Start.
    /// </summary>
    List<GameObject> _animObjects = new List<GameObject>();

    [System.Serializable]
    public class PointerData
    {
        public GameObject instance;
        public Transform destinationPoint;
        /// <summary>
        /// Number of pointers pooled in Start and activated on every click.
        /// </summary>
        public int numberOfInstances;
        /// <summary>
        /// Per-frame step: a distance for MoveTowards in Animation, and a fraction from 0 to 1 for
        /// Lerp in InitialAnimation.
        /// </summary>
        public float animationSpeed;
        public float multiplierDestinationDistance;
        public float answerTime;
        public Vector2 keyZone;
        /// <summary>
        /// Shifts the scatter centre away from the tapped point and also sets how far the random
        /// spread reaches on each axis.
        /// </summary>
        public Vector2 distanceSiblings;
    }

	void Start ()
	{
        pointer.destinationPoint.gameObject.AddComponent<CircleCollider2D>();
        pointer.destinationPoint.gameObject.GetComponent<CircleCollider2D>().isTrigger = true;
        // The pool must exist before any click method runs, because they index it directly.
        SetObjectPool();
	}
	
	void Update ()
	{
	    
                	
	}

    void UpdateAnimation()
    {
        // Performs a single step of the same movement that Animation repeats each frame.
        for (int i = 0; i < _animObjects.Count; i++)
                {
                    _animObjects[i].transform.position = Vector3.MoveTowards(_animObjects[i].transform.position, pointer.destinationPoint.position, pointer.animationSpeed);

                    float _distance = Mathf.Floor(Vector3.Distance(pointer.destinationPoint.position, _animObjects[i].transform.position));
                    
                    if (_animObjects[i].transform.position.Equals(pointer.destinationPoint.position))
                        _animObjects[i].SetActive(false);
                    

                    Debug.Log("DISTANCIA: " + _distance);
                }
    }


    public void ClickedPointUIOverlay()
    {
        //Get the RectTransform of the Canvas  
        RectTransform CanvasRect = canvas.GetComponent<RectTransform>();

        // Viewport position of this GameObject from the Camera Component  
            Vector2 ViewportPosition = camera.ScreenToViewportPoint(Input.mousePosition);

        // Screen Position of this GameObject from the Camera Component  
            Vector2 ScreenPosition = Input.mousePosition;

    }
    /// <summary>
    /// Same steps as ClickedPoint(): scatter every pooled pointer around the mouse position and
    /// restart the movement.
    /// </summary>
    public void ClickedPointUICamera()
    {
        
        
        //Get the RectTransform of the Canvas  
        RectTransform CanvasRect = canvas.GetComponent<RectTransform>();

        // Viewport position of this GameObject from the Camera Component  
            Vector2 ViewportPosition = camera.ScreenToViewportPoint(Input.mousePosition);

        // Screen Position of this GameObject from the Camera Component  
            Vector2 ScreenPosition = Input.mousePosition;

            //Enable pointers  
        for (int i = 0; i < pointer.numberOfInstances; i++)
        {
            //Enable pointers
            if (!_animObjects[i].activeInHierarchy) _animObjects[i].SetActive(true);

            // Subtracting half the canvas size moves the origin from the screen's bottom-left
            // corner to the canvas centre. This matches anchoredPosition when the pointer is
            // anchored at the centre and the canvas is sized in screen pixels. Example: on a 1080
            // by 1920 canvas, a tap at (540, 960) with distanceSiblings (20, 10) gives offset (20,
            // 10).
            Vector2 offset = new Vector2(ScreenPosition.x - CanvasRect.sizeDelta.x * .5f + pointer.distanceSiblings.x, ScreenPosition.y - CanvasRect.sizeDelta.y * .5f + pointer.distanceSiblings.y);

            //Add distance offset to point
            Vector2 _positionUI = new Vector2(PosRandomizer(offset.x, PosRandomizer(offset.x + pointer.distanceSiblings.x, offset.x - pointer.distanceSiblings.x)), PosRandomizer(offset.y, PosRandomizer(offset.y + pointer.distanceSiblings.y, offset.y - pointer.distanceSiblings.y)));
            // On each axis the value is random between offset and a second random value within
            // distanceSiblings of offset. With offset.x 20 and distanceSiblings.x 20, x lands
            // between 0 and 40 and gathers near 20.
            _animObjects[i].GetComponent<Image>().rectTransform.anchoredPosition = _positionUI;
        }

            //Restart Coroutine
        StopAllCoroutines();
        // Stopping first keeps a second click from leaving two Animation coroutines that would
        // each step the pointers and double their speed.
        StartCoroutine(Animation());

    }

    public void ClickedPoint()
    {
        //Get the RectTransform of the Canvas  
        RectTransform CanvasRect = canvas.GetComponent<RectTransform>();

        // Viewport position of this GameObject from the Camera Component  
        Vector2 ViewportPosition = camera.ScreenToViewportPoint(Input.mousePosition);

        // Screen Position of this GameObject from the Camera Component  
        Vector2 ScreenPosition = Input.mousePosition;

        //Enable pointers  
        for (int i = 0; i < pointer.numberOfInstances; i++)
        {
            //Enable pointers
            if (!_animObjects[i].activeInHierarchy) _animObjects[i].SetActive(true);

            Vector2 offset = new Vector2(ScreenPosition.x - CanvasRect.sizeDelta.x * .5f + pointer.distanceSiblings.x, ScreenPosition.y - CanvasRect.sizeDelta.y * .5f + pointer.distanceSiblings.y);

            //Add distance offset to point
            Vector2 _positionUI = new Vector2(PosRandomizer(offset.x, PosRandomizer(offset.x + pointer.distanceSiblings.x, offset.x - pointer.distanceSiblings.x)), PosRandomizer(offset.y, PosRandomizer(offset.y + pointer.distanceSiblings.y, offset.y - pointer.distanceSiblings.y)));
            _animObjects[i].GetComponent<Image>().rectTransform.anchoredPosition = _positionUI;
        }

        //Restart Coroutine
        StopAllCoroutines();
        StartCoroutine(Animation());

    }

    /// <summary>
    /// Like ClickedPoint(), but the scatter centre is _birth's position projected to screen pixels
    /// by the camera, so the pointers appear over a world object instead of under the mouse.
    /// </summary>
    public void ClickedPoint(Transform _birth)
    {
        //Get the RectTransform of the Canvas  
        RectTransform CanvasRect = canvas.GetComponent<RectTransform>();

        // Viewport position of this GameObject from the Camera Component  
        Vector2 ViewportPosition = camera.ScreenToViewportPoint(Input.mousePosition);

        // Screen Position of this GameObject from the Camera Component  
        Vector2 ScreenPosition = camera.WorldToScreenPoint(_birth.position);

        //Enable pointers  
        for (int i = 0; i < pointer.numberOfInstances; i++)
        {
            //Enable pointers
            if (!_animObjects[i].activeInHierarchy) _animObjects[i].SetActive(true);

            Vector2 offset = new Vector2(ScreenPosition.x - CanvasRect.sizeDelta.x * .5f + pointer.distanceSiblings.x, ScreenPosition.y - CanvasRect.sizeDelta.y * .5f + pointer.distanceSiblings.y);

            //Add distance offset to point
            Vector2 _positionUI = new Vector2(PosRandomizer(offset.x, PosRandomizer(offset.x + pointer.distanceSiblings.x, offset.x - pointer.distanceSiblings.x)), PosRandomizer(offset.y, PosRandomizer(offset.y + pointer.distanceSiblings.y, offset.y - pointer.distanceSiblings.y)));
            _animObjects[i].GetComponent<Image>().rectTransform.anchoredPosition = _positionUI;
        }

        //Restart Coroutine
        StopAllCoroutines();
        StartCoroutine(Animation());
    }

    /// <summary>
    /// Each frame it lerps every pointer a fraction animationSpeed of the way toward its slot on a
    /// ring scaled by destiny, and counts pointers that come within 10 units. Once the count equals
    /// the number of pointers, it hands over to Animation and stops. The 360 division needs at
    /// least one pointer in the pool.
    /// </summary>
    IEnumerator InitialAnimation(Vector3 initialPoint)
    {
        Vector3 destiny = new Vector3(pointer.distanceSiblings.x + initialPoint.x/2, pointer.distanceSiblings.y + initialPoint.y / 2, 0);

        // Works on a copy so the list iterated here stays fixed even if _animObjects is replaced
        // meanwhile.
        List<GameObject> _objs = new List<GameObject>(_animObjects);


        int rotation = 360 / _objs.Count;
        int counter = 0;

        for (int ciclo = 0; ; ciclo++)
        {
            for (int i = _objs.Count - 1; i >= 0; i--)
            {
                Vector3 rotatePosition = new Vector3(destiny.x * (Mathf.Cos(rotation * (i + 1)) * Mathf.PI), destiny.y * (Mathf.Sin(rotation * (i + 1)) * Mathf.PI), 0);

                
                _objs[i].transform.position = Vector3.Lerp(_objs[i].transform.position, rotatePosition, pointer.animationSpeed);

                float _distance = Mathf.Floor(Vector3.Distance(rotatePosition, _objs[i].transform.position));

                if (_distance <= 10 && _distance >= 0)
                    counter++;

                else if (_objs[i].transform.position.Equals(rotatePosition))
                {
                    counter++;
                }
            }

            if (_objs.Count == counter)
            {
                StartCoroutine(Animation());
                Debug.LogWarning("Animación 1 terminada");
                break;
            }
            
                
            yield return null;
        }
    }

    IEnumerator Animation()
    {
        for (int ciclo = 0; ; ciclo++)
        {
            for (int i = 0; i < _animObjects.Count; i++)
            {
                // MoveTowards never overshoots, so a pointer 300 units away with animationSpeed 15
                // arrives after 20 frames. The step is taken per frame, so the apparent speed
                // follows the frame rate.
                _animObjects[i].transform.position = Vector3.MoveTowards(_animObjects[i].transform.position, pointer.destinationPoint.position, pointer.animationSpeed);

                float _distance = Mathf.Floor(Vector3.Distance(pointer.destinationPoint.position, _animObjects[i].transform.position));

                // The exact comparison works because MoveTowards returns the target itself once it
                // is within one step. Hidden pointers are still iterated but stay put at the
                // target.
                if (_animObjects[i].transform.position.Equals(pointer.destinationPoint.position))
                    _animObjects[i].SetActive(false);
                
                Debug.Log("DISTANCIA: " + _distance);
            }

            //No more objects actives
            List<GameObject> _activeObjs = _animObjects.FindAll(x => x.activeInHierarchy);

            // Ends only when no pointer is active; with an empty pool the coroutine stops after
            // its first step.
            if(_activeObjs.Count < 1)
            {
                Debug.LogWarning("Animacion 2 terminada");
                break;
            }

            yield return null;
        }
    }
    
    float PosRandomizer(float pos1, float pos2)
    {
        return Random.Range(pos1, pos2);
    }

    IEnumerator Instanciator(float timeToInstance)
    {
        yield return new WaitForSeconds(timeToInstance);
    }

    void SetObjectPool()
    {
        List<GameObject> _set = new List<GameObject>();

        for (int i = 0; i < pointer.numberOfInstances; i++)
        {
            // Pointers are created at the origin and hidden until a click activates them.
            _set.Add(Instantiate(pointer.instance, Vector2.zero, Quaternion.identity) as GameObject);
            _set[i].SetActive(false);
            
            //Try Parent and Posittion in UI   
            if (_set[i].GetComponent<CanvasRenderer>() && parent != null)
                _set[i].transform.SetParent(parent, true);

            // Parenting happens only for UI objects when a parent is set, and it keeps their world
            // position. The world x and y are then copied into anchoredPosition.
            _set[i].GetComponent<Image>().rectTransform.anchoredPosition = new Vector2(_set[i].transform.position.x, _set[i].transform.position.y);
            
            // Giving every pointer the destination's z keeps the later MoveTowards motion in the
            // destination's plane, so only x and y change.
            _set[i].transform.position = new Vector3(_set[i].transform.position.x, _set[i].transform.position.y, pointer.destinationPoint.position.z);
        }

        _animObjects = new List<GameObject>(_set);
    }
}
