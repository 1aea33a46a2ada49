/*
 * Loads the whole quiz data of one language from the JSON text asset Resources/JSON/<language>
 * into the static mData, which each call replaces. ReadJSonQuizz then stores one quiz of one case
 * study in mData.quizz, which GetReponsesList reads, so it must run before that call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Lit les données des quizz : un fichier par langue dans Resources/JSON (le français porte aussi le glossaire)
public class JsonManager
{
    public static DonneesJson mData;

    public static void ReadJSonGlossaire(string language)
    {
        mData = ReadJSon(language);
    }

    public static void ReadJSonQuizz(int quizzIndex, int etudeDeCasIndex, string language)
    {
        mData = ReadJSon(language);
        // With etudeDeCasIndex 1 and quizzIndex 0 it keeps the second case's first quiz; an index
        // past either array throws.
        mData.quizz = mData.etudesDeCas[etudeDeCasIndex].quizz[quizzIndex];
    }

    static DonneesJson ReadJSon(string language)
    {
        TextAsset txtAsset = Resources.Load<TextAsset>("JSON/" + language);
        return JsonUtility.FromJson<DonneesJson>(txtAsset.text);
    }
}

[Serializable]
public class DonneesJson
{
    public MotGlossaire[] glossaire;
    public EtudeDeCas[] etudesDeCas;
    public Quizz quizz;

    public List<Reponse> GetReponsesList()
    {
        return quizz.reponses;
    }
}

[Serializable]
public class MotGlossaire
{
    public string mot;
    public string definition;
}

[Serializable]
public class EtudeDeCas
{
    public Quizz[] quizz;
}

[Serializable]
public class Quizz
{
    public string question;
    public string resume;
    public List<Reponse> reponses;
}
