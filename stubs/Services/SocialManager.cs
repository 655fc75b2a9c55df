// A plain stand-in for the sign-in service, which is not rebuilt here: nobody is ever signed in,
// so no social action is ever queued.
public class SocialManager
{
    public bool Authenticated
    {
        get { return false; }
    }

    public void ExecutePostponedActions()
    {
    }
}
