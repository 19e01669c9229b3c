// Stand-in for Unity's Android bridge (AndroidJavaClass/AndroidJavaObject) and the payment SDK behind it.
// A billing service is not rebuilt: every "PayComm" order is answered unpaid ("fail,<payId>") on the next
// frame, through the named object's SendMessage. Only a test's own call (paid, internal) answers "suc".
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal static bool paid;

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() { return new T(); }

        public void Call(string methodName, params object[] args)
        {
            if (methodName != "callSDK" || (string)args[0] != "PayComm") return;
            string[] order = ((string)args[1]).Split(',');
            string answer = (paid ? "suc," : "fail,") + order[0];
            Console.WriteLine("pay: " + answer);
            Engine.nextFrame.Add(() =>
            {
                GameObject go = GameObject.Find(order[2]);
                if (go != null) go.SendMessage(order[3], answer);
            });
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass() { }
        public AndroidJavaClass(string className) { }
    }
}
