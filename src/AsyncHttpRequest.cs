/*
 * Fields turns a fixed set of field kinds into wire names and collects key/value pairs in the
 * order they are added. AsyncHttpRequest holds one request: its method, URL, body, an untyped
 * extra object and a callback. The callback takes the request, an int and a string. RequestExtra
 * pairs a retry counter with an arbitrary user object.
 */
using System;
using System.Collections.Generic;

public class Fields
{
    public enum FieldsType
    {
        Signature = 0,
        Receipt = 1,
        Transaction = 2,
        Purchase = 3,
        AndroidSignature = 4,
        Auth = 5
    }

    /// <summary>
    /// Filled once in the constructor with one name per FieldsType member. Add(FieldsType) indexes
    /// it directly, so a cast value outside these six throws KeyNotFoundException.
    /// </summary>
    private Dictionary<FieldsType, string> fieldsName;
    /// <summary>
    /// A list rather than a dictionary, so insertion order is kept and the same key may be added
    /// more than once.
    /// </summary>
    private List<KeyValuePair<string, string>> fields_;

    public Fields()
    {
        var temp = new Dictionary<FieldsType, string>();
        temp.Add(FieldsType.Signature, "sig");
        temp.Add(FieldsType.Receipt, "receipt_data");
        temp.Add(FieldsType.Transaction, "transaction");
        temp.Add(FieldsType.Purchase, "purchase");
        temp.Add(FieldsType.AndroidSignature, "purchase_sig");
        temp.Add(FieldsType.Auth, "AUTH");

        fieldsName = temp;
        fields_ = new List<KeyValuePair<string, string>>();
    }

    public void Add(string key, string value)
    {
        fields_.Add(new KeyValuePair<string, string>(key, value));
    }

    public void Add(FieldsType key, string value)
    {
        fields_.Add(new KeyValuePair<string, string>(fieldsName[key], value));
    }

    /// <summary>
    /// Copies into a fresh array of the current count, so later Add calls do not change an array
    /// already returned.
    /// </summary>
    public KeyValuePair<string, string>[] ToArray()
    {
        var ret = new KeyValuePair<string, string>[fields_.Count];
        for (int i = 0; i < fields_.Count; i ++)
        {
            ret[i] = fields_[i];
        }

        return ret;
    }
}

internal class RequestExtra
{
    public int retries { get; set; }                // number of retries left
    public object userData { get; set; }            // any user data object
}

public class AsyncHttpRequest
{
    public enum Method
    {
        GET,
        POST
    }    

    public Method method { get; set; }
    public string url { get; set; }
    public string body { get; set; }
    public object extra { get; set; }
    public Action<AsyncHttpRequest, int, string> callback { get; set; }

    /// <summary>
    /// Leaves method at GET, the enum's zero value, and url, body, extra and callback null.
    /// </summary>
    public AsyncHttpRequest()
    {
    }

    public AsyncHttpRequest(Method method, string url)
    {
        this.method = method;
        this.url = url;
    }
}
