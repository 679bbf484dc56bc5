using UnityEngine;

/// <summary>
/// One voxel as a particle: its position, colour and size. A class, so a colour can be changed in
/// place while it sits in a list.
/// </summary>
public class ParticleData
{
    public Vector3 vPosition;
    public Color color;
    public float size;

    public ParticleData(Vector3 _position, Color _color, float _size)
    {
        vPosition = _position;
        color = _color;
        size = _size;
    }
}
