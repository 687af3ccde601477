/*
 * Sends an HTTP request through Unity's WWW class inside a coroutine and hands one result string
 * to a callback. Callers set the URL, optional fields, headers and callback before starting
 * StartRequest. With no fields the request has no body; otherwise the fields are form-encoded as
 * the body.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebRequest
{
    public delegate void stringDelegate(string result);

    private string mUrl = string.Empty;
    private Dictionary<string, string> mParams = new Dictionary<string, string>();
    private Dictionary<string, string> mHeaders = new Dictionary<string, string>();
    private stringDelegate mCallback;


    public void SetUrl(string url)
    {
        mUrl = url;
    }

    public void AddParam(string pName, string pdata)
    {
        // Dictionary.Add throws on a repeated field name, so each name can be added once.
        mParams.Add(pName, pdata);
    }

    public void Addheader(string hName, string hData)
    {
        mHeaders.Add(hName, hData);
    }

    public void SetCallback(stringDelegate callback)
    {
        mCallback = callback;
    }

    public IEnumerator StartRequest()
    {
        WWW w;
        Dictionary<string, string> postHeader = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> header in mHeaders)
        {
            postHeader.Add(header.Key, header.Value);
        }
        // Unity's WWW sends a GET when the body is null and a POST when data is given.
        if (mParams.Count == 0)
        {
            w = new WWW(mUrl, null, postHeader);
        }
        else
        {
            WWWForm wwwForm = new WWWForm();
            foreach (KeyValuePair<string, string> param in mParams)
            {
                wwwForm.AddField(param.Key, param.Value);
            }
            
            w = new WWW(mUrl, wwwForm.data, postHeader);
            
        }

        // Real time ignores Time.timeScale, so pausing the game does not stretch the 10-second
        // limit.
        float timeoutTime = Time.realtimeSinceStartup + 10.0f;

        yield return new WaitUntil(() => w.isDone || timeoutTime < Time.realtimeSinceStartup);

        if (mCallback != null)
        {
            // A timeout wins; otherwise non-empty response text is passed, or else the error text.
            mCallback(!w.isDone ? "Request timeout" : (!string.IsNullOrEmpty(w.text)) ? w.text : w.error);
        }
    }

    public IEnumerator StartJsonRequest()
    {
        yield return null;
    }
}
