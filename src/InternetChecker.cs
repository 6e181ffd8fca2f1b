using UnityEngine;

/// <summary>
/// Starts a ServerManager request, the coroutine named by method, when the device has a connection,
/// behind the loading popup when asked; without a connection it shows the NoConnection popup.
/// </summary>
public class InternetChecker : MonoBehaviour
{
    private static InternetChecker instance;
    public static InternetChecker Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<InternetChecker>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void CheckInternetAndExecuteOnServer(string method, bool showLoading)
    {
        CheckInternetAndExecuteOnServer(method, null, showLoading);
    }

    public void CheckInternetAndExecuteOnServer(string method, string[] parameters, bool showLoading)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupDalrimex.Instance.ShowPopupOk("NoConnection");
            return;
        }

        if (showLoading)
        {
            ScreenManager.Instance.ShowUpon(ScreenPopup.Instance);
        }

        if (parameters == null)
        {
            ServerManager.Instance.StartCoroutine(method);
        }
        else
        {
            ServerManager.Instance.StartCoroutine(method, parameters);
        }
    }
}
