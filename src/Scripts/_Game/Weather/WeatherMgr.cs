/*
 * Unity component whose constructor, Start and Update are empty, so it has no behaviour.
 */
using UnityEngine;

public class WeatherMgr : MonoBehaviour
{
    public WeatherMgr()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
