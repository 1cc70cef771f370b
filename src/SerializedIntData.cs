/*
 * Pairs a string key with an int value as a serializable record.
 */
using System;

[Serializable]
public class SerializedIntData {
    public string key;
    public int value;
}
