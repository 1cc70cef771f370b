/*
 * Pairs a string key with a string value as a serializable record.
 */
using System;

[Serializable]
public class SerializedStringData {   
    public string key;    
    public string value;
}
