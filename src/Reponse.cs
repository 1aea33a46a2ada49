/*
 * One quiz answer read from JSON, plus whether the user chose it.
 */
using System;

[Serializable]
public class Reponse
{
    public string text;
    public string infos;
    public bool isAGoodResponse;
    public bool habeBeenSelectedByUser;
}
