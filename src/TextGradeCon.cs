using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The grade pop-ups: a small pool of them, each shown for perfect, best or good and put back
/// when its animation is over.
/// </summary>
public class TextGradeCon : MonoBehaviour
{
    public GameObject prefabGrade;
    //perfect, best, good
    public Sprite[] gradeSprites;
    public int poolNum = 3;

    List<Animator> pool_grade;

    public void InitPool()
    {
        pool_grade = new List<Animator>();
        for (int i = 0; i < poolNum; i++)
        {
            GameObject obj = Instantiate(prefabGrade, transform);
            obj.SetActive(false);
            pool_grade.Add(obj.GetComponent<Animator>());
        }
    }

    public void ShowGrade(GradeType _type)
    {
        Animator ani;
        if (pool_grade.Count > 0)
        {
            ani = pool_grade[0];
            pool_grade.RemoveAt(0);
        }
        else
        {
            ani = Instantiate(prefabGrade, transform).GetComponent<Animator>();
            ani.gameObject.SetActive(false);
        }
        ani.GetComponent<Image>().sprite = gradeSprites[(int)_type];
        // Activating the pop-up starts its animation from the beginning.
        ani.gameObject.SetActive(true);
        StartCoroutine(WaitGradeAni(ani));
    }

    IEnumerator WaitGradeAni(Animator _ani)
    {
        yield return new WaitUntil(() =>
        {
            return _ani.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
        });
        _ani.gameObject.SetActive(false);
        pool_grade.Add(_ani);
    }
}
