/*
 * Animates an item from a given world pose to its parent's origin over _duration seconds, then
 * snaps it to zero local offset. Play starts the motion, and Cancel stops it with an immediate
 * snap.
 */
using UnityEngine;

public class ItemMotion : MonoBehaviour
{
    [SerializeField] private float _duration = 0.2f;

    private Vector3    _fromWorldPos;
    private Quaternion _fromWorldRot;
    private float      _elapsed;
    private bool       _isPlaying;

    public bool IsPlaying => _isPlaying;

    public void Play(Vector3 fromWorldPos, Quaternion fromWorldRot)
    {
        _fromWorldPos = fromWorldPos;
        _fromWorldRot = fromWorldRot;
        _elapsed      = 0f;
        _isPlaying    = true;
    }

    public void Cancel()
    {
        _isPlaying              = false;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    private void LateUpdate()
    {
        if (!_isPlaying) return;

        _elapsed += Time.deltaTime;
        float raw = Mathf.Clamp01(_elapsed / _duration);
        // This is a quadratic ease-out: raw 0.5 gives t = 1 - 0.25 = 0.75, so the motion slows
        // near the end.
        float t   = 1f - (1f - raw) * (1f - raw); // ease-out

        // The target is read every frame so the item follows a moving parent, which means a parent
        // must exist.
        Vector3    toWorldPos = transform.parent.TransformPoint(Vector3.zero);
        Quaternion toWorldRot = transform.parent.rotation;

        transform.position = Vector3.Lerp(_fromWorldPos, toWorldPos, t);
        transform.rotation = Quaternion.Slerp(_fromWorldRot, toWorldRot, t);

        if (raw >= 1f)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            _isPlaying = false;
        }
    }
}
