/*
 * Counts the number shown in a TextMeshPro up or down one unit at a time to a target over a set
 * duration. It reads the current value by dropping every non-digit, minus signs included, and
 * writes each new value with thousands separators. The coroutine runs on the last-awakened
 * instance.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TextMeshEx : MonoBehaviour {
    public static TextMeshEx instance;

    static readonly string NUMBERS = "0123456789";

    IEnumerator routine;
    //-------------------------------------------------------------
    void Awake()
    {
        instance = this;
    }

    public void IncreaseNumberWithAnimation(TextMeshPro tm, int goal, float duration = 0.5f)
    {
        routine = CoIncreaseNumberWithAnimation(tm, goal, duration);
        instance.StartCoroutine(routine);
    }

    IEnumerator CoIncreaseNumberWithAnimation(TextMeshPro tm, int goal, float duration)
    {
        int currentNumber = TrimToNumber(tm);
        int interval = Mathf.Abs(goal - currentNumber);

        float time = 0;
        int step = 0;

        int addNumber = goal > currentNumber ? 1 : -1;
        
        while (currentNumber != goal)
        {
            // Change k waits until the summed frame time reaches duration/interval*k. For example,
            // 100 to 104 over 0.5 s changes every 0.125 s, and the first change happens at once
            // because step starts at 0.
            while (time < (duration / interval) * step)
            {
                time += Time.deltaTime;
                yield return null;
            }

            currentNumber += addNumber;
            tm.text = currentNumber.ToString("N0");
            step++;
        }
    }

    public int TrimToNumber(TextMeshPro tm)
    {
        int res;

        string originText = "";
        for (int i = 0; i < tm.text.Length; i++)
        {
            if (NUMBERS.IndexOf(tm.text[i]) > -1)
            {
                originText += tm.text[i].ToString();
            }
        }
        if (int.TryParse(originText, out res))
        {
            return res;
        }
        Debug.LogError("Error : TrimToNumber");
        return 0;
    }
}
