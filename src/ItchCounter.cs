/*
 * Loads purchase rows from purchasesNew.txt into ItchDonator records at startup and keeps the 30
 * largest amounts, highest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class ItchDonator : IComparable<ItchDonator>
{
    public string mail;
    public float amount;
    public ItchDonator(float amount, string mail)
    {
        this.mail = mail;
        this.amount = amount;
    }

    public int CompareTo(ItchDonator other)
    {
        return amount.CompareTo(other.amount);
    }
}
public class ItchCounter : MonoBehaviour
{
    public List<ItchDonator> amounts = new List<ItchDonator>();
    void Start()
    {
        StreamReader fileName = new StreamReader("purchasesNew.txt");
        string row;
        while ((row = fileName.ReadLine()) != null)
        {
            var details = row.Split(',');

            // Rows with fewer than six comma-separated fields are skipped; field 2 is parsed as
            // the amount and field 5 is kept as the mail.
            if (details.Length < 6)
                continue;

            amounts.Add(new ItchDonator(float.Parse(details[2]), details[5]));
        }
        fileName.Close();

        // The ascending sort followed by Reverse gives descending order, so trimming from index 30
        // drops the smallest amounts.
        amounts.Sort((a, b) => a.amount.CompareTo(b.amount));
        amounts.Reverse();
        if (amounts.Count > 30)
            amounts.RemoveRange(30, amounts.Count - 30);
    }

    void Update()
    {

    }
}
