/*
 * Drags an object along one axis toward finishTransform and shifts a parent SpriteMask's rectangle
 * by the same step. OnDown, OnMove and OnUp are called from outside. OnMove accepts a step only if
 * it brings the object closer than any earlier position. OnFirstDrag fires on the first move after
 * a press, and OnFinished fires once when the remaining distance drops under 0.3.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class LineDrag : MonoBehaviour
{
    public Transform finishTransform;
    public event Action OnFirstDrag;
    public event Action OnFinished;

    private SpriteMask maskDisplay;
    /// <summary>
    /// Holds the smallest distance to finishTransform so far; it starts as the initial distance and
    /// only shrinks.
    /// </summary>
    private float _distance = 0;
    private bool _isDown = false;
    private Vector3 _touchPrevPos;
    private bool _isFinished = false;
    private bool _horizontalDrag = true;
    private bool _isFirstDrag = true;

    void Start()
    {
        maskDisplay = GetComponentInParent<SpriteMask>();
        _distance = Vector2.Distance(transform.localPosition, finishTransform.localPosition);

        // The axis is fixed at Start: x positions within 0.1 of each other make the drag vertical,
        // otherwise it is horizontal. For example, a start of (0,0) and a finish of (5,0) give a
        // horizontal drag with _distance 5.
        if (Math.Abs(transform.localPosition.x - finishTransform.localPosition.x) < 0.1f)
        {
            _horizontalDrag = false;
        }
    }

    public void OnDown()
    {
        _isDown = true;
        _touchPrevPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }
    public void OnUp()
    {
        _isDown = false;
    }

    public void OnMove()
    {
        if (!_isDown)
        {
            return;
        }

        if (_isFinished)
        {
            return;
        }

        // Fires on the first OnMove while pressed, even if that step is then rejected.
        if (_isFirstDrag && OnFirstDrag != null)
        {
            OnFirstDrag();
        }
        _isFirstDrag = false;

        Vector3 curTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 sub = curTouchPos - _touchPrevPos;
        Vector3 newPosition = transform.localPosition + sub;
        newPosition.z = transform.localPosition.z;
        _touchPrevPos = curTouchPos;
        //check distance
        float distance = Vector2.Distance(_horizontalDrag ? new Vector2(newPosition.x, transform.localPosition.y) : new Vector2(transform.localPosition.x, newPosition.y), finishTransform.localPosition);
        if (distance < _distance)
        {
            if (_horizontalDrag)
            {
                newPosition.y = transform.localPosition.y;
                transform.localPosition = newPosition;

            }
            else
            {
                newPosition.x = transform.localPosition.x;
                transform.localPosition = newPosition;
            }
            _distance = distance;
        }
        else
        {
            return;
        }
        if (_horizontalDrag)
        {
            sub.y = 0;
        }
        else
        {
            sub.x = 0;
        }

        Rect rect = maskDisplay.maskSize;
        rect.position += (Vector2)sub;
        // The mask rectangle tweens to its new position over one frame's deltaTime, shifted only
        // along the drag axis.
        DOTween.To(() => { return maskDisplay.maskSize; }, (sz) => { maskDisplay.maskSize = sz; }, rect, Time.deltaTime);
        if (_distance < 0.3f)
        {
            if (OnFinished != null)
            {
                OnFinished();
            }
            _isFinished = true;
        }
    }

}
