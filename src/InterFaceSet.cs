/*
 * Holds one static mode flag, imageUpType, shared by all code; Start is empty.
 */
using UnityEngine;

public class InterFaceSet : MonoBehaviour
{
    public static int imageUpType = 0; // 0图片 1视屏
    void Start()
    {
       
    }
}
