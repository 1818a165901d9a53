/*
 * Each frame turns every satellite about the centre object's position, around the satellite's own
 * forward axis, by speed degrees per second; nothing moves while no centre is assigned.
 */
using UnityEngine;

namespace ColorSnake
{
    public class Orbital : MonoBehaviour
    {
        [Tooltip("Object being the center of the movement.")] [SerializeField]
        private Transform centerObject;

        [Tooltip("List of objects being satelites of the center object.")] [SerializeField]
        private Transform [] satelites;

        [Tooltip("Movement speed.")] [SerializeField]
        private float speed = 10f;

        private void Update()
        {
            if (centerObject == null) return;

            for (var i = 0; i < satelites.Length; i++)
                satelites[i].RotateAround(centerObject.position, satelites[i].forward, speed * Time.deltaTime);
        }
    }
}
