/*
 * Builds a drum-part-to-note mapping by walking the shared hashtable: the list under "brands", one
 * brand's "models" list, then one model's keys, each parsed into a field. GetKeyConfig is the
 * entry point and returns a new object on every call. nowMidiConfig starts as null.
 */
using System.Collections;
using UnityEngine;

public static class MidiInputNum
{
    public static MidiKey nowMidiConfig =null;
    public static EMidiType type =0;
    /// <summary>
    /// type picks the brand and index picks the model, both as zero-based list positions, so the
    /// defaults give the first model of the first brand.
    /// </summary>
    public static MidiKey GetKeyConfig(int type =0,int index=0)
    {
        MidiKey key = new MidiKey(type,index);
        return key;
    }

    public static void Set()
    {

    }
    public static void Load()
    {
    }
}

public class MidiKey
{
    public string brandName;
    public string modelNum;
    public int jungumian;
    public int jungubian;
    public int caichakai;
    public int caichabi;
    public int caichataban;
    public int tonggu1;
    public int tonggu2;
    public int tonggu3;
    public int tonggu4;
    public int gudi;
    public int zuodiaochamian;
    public int zuodiaochabian;
    public int youdiaochamian;
    public int youdiaochabian;
    public int ddchamian;
    public int ddchamao;
    public int ddchabian;
    /// <summary>
    /// Leaves both names null and every note field at zero.
    /// </summary>
    public MidiKey() { }
    /// <summary>
    /// An index outside the brand or model list throws from ArrayList. A missing key makes ToString
    /// throw on null, and a non-numeric value makes int.Parse throw, so no object is returned.
    /// </summary>
    public MidiKey(int type,int index =0)
    {
        ArrayList allBrands = StaticData.hashtable["brands"] as ArrayList;
        Hashtable brand = allBrands[type] as Hashtable;
        ArrayList allModels = brand["models"]as ArrayList;
        Hashtable model =  allModels[index] as Hashtable;
        brandName = model["brandName"].ToString();
        modelNum = model["modelNum"].ToString();
        // Going through ToString lets a value stored as the string "38" or as a boxed int 38 both
        // parse to 38.
        jungumian = int.Parse(model["jungumian"].ToString());
        jungubian = int.Parse(model["jungubian"].ToString());
        caichakai = int.Parse(model["caichakai"].ToString());
        caichabi = int.Parse(model["caichabi"].ToString());
        caichataban = int.Parse(model["caichataban"].ToString());
        tonggu1 = int.Parse(model["tonggu1"].ToString());
        tonggu2 = int.Parse(model["tonggu2"].ToString());
        tonggu3 = int.Parse(model["tonggu3"].ToString());
        tonggu4 = int.Parse(model["tonggu4"].ToString());
        gudi = int.Parse(model["gudi"].ToString());
        zuodiaochamian = int.Parse(model["zuodiaochamian"].ToString());
        zuodiaochabian = int.Parse(model["zuodiaochabian"].ToString());
        youdiaochamian = int.Parse(model["youdiaochamian"].ToString());
        youdiaochabian = int.Parse(model["youdiaochabian"].ToString());
        ddchamian = int.Parse(model["ddchamian"].ToString());
        ddchamao = int.Parse(model["ddchamao"].ToString());
        ddchabian = int.Parse(model["ddchabian"].ToString());
    }
} 
