// Stand-in for the Facebook sign-in. The signed-in user is the one whose id is in the environment
// variable FACEBOOK_USER_ID; without it every login is cancelled. Profile pictures are blank sprites
// named by the user's id.
using System;
using UnityEngine;

public class FacebookUser
{
	public string id;
}

public class FacebookClient
{
	private FacebookUser _user;

	public bool isInitialized { get { return true; } }
	public bool isLoggedIn { get { return _user != null; } }

	public void LogIn(Action<FacebookUser> callback)
	{
		string id = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID");
		if (!string.IsNullOrEmpty(id)) _user = new FacebookUser { id = id };
		callback(string.IsNullOrEmpty(id) ? null : _user);
	}

	public void Logout()
	{
		_user = null;
	}

	public void LoadProfilePicture(string id, Action<Sprite> callback)
	{
		callback(new Sprite { name = id });
	}
}

namespace Facebook.Unity
{
}
