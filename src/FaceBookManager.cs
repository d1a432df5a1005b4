/*
 * Wraps the Facebook Unity SDK in a lazily created shared instance. Init starts the SDK; Login and
 * LinkFacebook ask for the same read permissions and differ only in their callback. The picture
 * and name requests call the Graph API. Each callback classifies the result, records the outcome
 * in m_EState, and reports completion as an event through GameFacade or LobbyManager, carrying the
 * login reason or the name. The picture is cached in MyProfilePic so later requests reply at once,
 * and Name keeps the last first name read.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using COW;


public class FaceBookManager {
    private static FaceBookManager _instance;

    public Texture2D MyProfilePic;

    public string Name;

    public enum EState
    {
        Initial,
        LogInSuccess,
        LogInCancelled,
        LogInError,
    }

    public enum LoginReason
    {
        Login,
        LinkFacebook,
        /// <summary>
        /// The sign-in that starts a session from the login screen, as against linking from the
        /// settings: the same reason as Login, which HandleLoginResult reports.
        /// </summary>
        Init = Login,
    }

    /// <summary>
    /// Stays Initial until the first callback. A successful picture or name request also sets
    /// LogInSuccess, through HandleResult.
    /// </summary>
    public EState m_EState = EState.Initial;

    public FaceBookManager()
    {
    }

    /// <summary>
    /// Creates the shared instance on the first call and returns that same instance afterwards.
    /// </summary>
    public static FaceBookManager Instance() {
        if (_instance == null) {
            _instance = new FaceBookManager();
        }
        return _instance;
    }

    public bool IsLoggedIn
    {
        get { return FB.IsLoggedIn; }
    }

    #region  Init Function
    private static string FB_APPID = "YOUR_FACEBOOK_APP_ID";
    public void Init()
    {
        // OnHideUnity and OnInitComplete are passed as the SDK's hide and init-complete callbacks;
        // both only log.
        FB.Init(FB_APPID, null, true, true, true, false, true, null, "en_US", OnHideUnity, OnInitComplete);
    }

    private void OnInitComplete()
    {
        SolneZa.BSLog.GeneralLog(string.Format("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'", FB.IsLoggedIn, FB.IsInitialized));
    }

    private void OnHideUnity(bool isGameShown)
    {
        SolneZa.BSLog.GeneralLog(string.Format("Success Response: OnHideUnity Called {0}\n", isGameShown));
    }
    #endregion

    #region Public API Functions

    /// <summary>
    /// facebook login
    /// </summary>
    public void Login()
    {
        List<string> permissions = new List<string>();
        permissions.Add("public_profile");
        permissions.Add("email");
        permissions.Add("user_friends");

        // The result goes to HandleLoginResult, which raises the login-done event through
        // GameFacade with reason Login.
        FB.LogInWithReadPermissions(permissions, HandleLoginResult);
    }

    /// <summary>
    /// facebook logout
    /// </summary>
    public void Logout()
    {
        FB.LogOut();
    }

    /// <summary>
    /// Link Facebook account to the existing account
    /// </summary>
	public void LinkFacebook()
	{
		List<string> permissions = new List<string> ();
		permissions.Add ("public_profile");
        permissions.Add("email");
        permissions.Add("user_friends");

        // Same permissions as Login, but the result goes to HandleLinkFacebookResult, which raises
        // the event through LobbyManager with reason LinkFacebook.
        FB.LogInWithReadPermissions(permissions, HandleLinkFacebookResult);
	}
    /// <summary>
    /// get my profile picture from local cache or from remote
    /// </summary>
    public void RemoteGetMyProfilePic()
    {
        // A cached picture is answered at once with the same event the remote path raises, so
        // listeners see one event either way. A new fetch happens only until one succeeds.
        if (MyProfilePic != null)
        {
            LobbyManager.DispatchEvent(SolneZa.EventID.UI_FB_PROFILE_PIC_DONE);
            return;
        }
        FB.API("/me/picture", HttpMethod.GET, HandleGetProfilePicResult);
    }    

    /// <summary>
    /// get my profile first name 
    /// </summary>
    public void RemoteGetMyName()
    {
		// Asks only for first_name, which HandleGetUsernameResult reads from the raw JSON.
		FB.API ("/me?fields=first_name", HttpMethod.GET, HandleGetUsernameResult);
    }

    #endregion

    #region Private Result Handle Functions
    /// <summary>
    /// Returns true only for a non-null result with no error, no cancel and a non-empty raw body,
    /// checked in that order. On success it sets m_EState to LogInSuccess; on failure it logs and
    /// leaves m_EState unchanged.
    /// </summary>
    private bool HandleResult(IResult result)
    {
        if (result == null)
        {
            SolneZa.BSLog.GeneralLog("Null Response");
            return false;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            SolneZa.BSLog.GeneralLog("Error Response: " + result.Error);
            return false;
        }
        else if (result.Cancelled)
        {
            SolneZa.BSLog.GeneralLog("Cancelled: " + "***");
            return false;
        }
        else if (string.IsNullOrEmpty(result.RawResult))
        {
            SolneZa.BSLog.GeneralLog("Empty Response");
            return false;
        }

        m_EState = EState.LogInSuccess;
        SolneZa.BSLog.GeneralLog("Success: " + "***");

        return true;
    }

    /// <summary>
    /// Maps the same checks to a state: null, an error or an empty body give LogInError; a cancel
    /// with no error gives LogInCancelled; anything else gives LogInSuccess. It overwrites m_EState
    /// in every case.
    /// </summary>
    private EState CheckLoginResult(IResult result)
    {

        if (result == null)
        {
            m_EState = EState.LogInError;
            return m_EState;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            m_EState = EState.LogInError;
        }
        else if (result.Cancelled)
        {
            m_EState = EState.LogInCancelled;
        }
        else if (string.IsNullOrEmpty(result.RawResult))
        {
            m_EState = EState.LogInError;
        }
        else
        {
            m_EState = EState.LogInSuccess;
        }

        return m_EState;
    }

    private void HandleLoginResult(IResult result)
    {
        // CheckLoginResult runs after HandleResult, so m_EState ends up with the full
        // classification, including a cancel. The event is raised whatever the outcome and carries
        // only the reason, so the outcome has to be read from m_EState.
        HandleResult(result);
        CheckLoginResult(result);
        GameFacade.DispatchEvent(SolneZa.EventID.UI_FB_LOG_IN_DONE, LoginReason.Login);
    }

	private void HandleLinkFacebookResult (IResult result)
	{
        HandleResult(result);
        CheckLoginResult(result);
		// Same sequence as a plain login, but the event goes through LobbyManager with reason
		// LinkFacebook.
		LobbyManager.DispatchEvent(SolneZa.EventID.UI_FB_LOG_IN_DONE, LoginReason.LinkFacebook);
	}

    /// <summary>
    /// Get my profile picture
    /// </summary>
    /// <param name="result"></param>
    private void HandleGetProfilePicResult(IGraphResult result)
    {
        // The texture is kept only when there is no error and one came back. The done event is
        // raised in every case, so after a failure MyProfilePic is still null.
        if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
        {
            MyProfilePic = result.Texture;
            SolneZa.BSLog.GeneralLog("profile pic size: "+ MyProfilePic.width +" : "+ MyProfilePic.height);
        }
        HandleResult(result);
        LobbyManager.DispatchEvent(SolneZa.EventID.UI_FB_PROFILE_PIC_DONE);
    }

    /// <summary>
    /// Get my profile name
    /// </summary>
    /// <param name="result"></param>
    private void HandleGetUsernameResult(IGraphResult result)
    {
        // Parsing runs only when HandleResult accepts the result. Any exception from parsing or
        // from reading first_name is caught and logged, and then no name event is raised.
        if (HandleResult(result))
        {
            try
            {
                LitJson.JsonData obj = LitJson.JsonMapper.ToObject(result.RawResult);
                Name = obj["first_name"].ToString();
                // The name goes out with the event and is also kept in Name for later reads.
                LobbyManager.DispatchEvent(SolneZa.EventID.UI_FB_PROFILE_NAME_DONE, Name);
            }
            catch (System.Exception ex)
            {
                SolneZa.BSLog.GeneralError(ex.ToString());
            }
        }
    }

    #endregion
}
