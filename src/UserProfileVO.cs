/// <summary>
/// Another user's account as APILondonGetUserProfile sends it in "user".
/// </summary>
public class UserProfileVO
{
}
