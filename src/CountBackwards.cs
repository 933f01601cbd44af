/*
 * The 3, 2, 1 countdown before a song starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CountBackwards : MonoBehaviour
{
    public Text textNum;

    public void StartCountBackwards(VoidDelegate done)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(Count(done));
    }

    IEnumerator Count(VoidDelegate done)
    {
        for (int i = 3; i > 0; i--)
        {
            textNum.text = i.ToString();
            yield return new WaitForSeconds(1f);
        }
        gameObject.SetActive(false);
        if (done != null)
            done();
    }
}
