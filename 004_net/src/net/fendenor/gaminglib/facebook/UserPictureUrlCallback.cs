namespace net.fendenor.gaminglib.facebook {

  /// <summary>
  /// Receives the direct address of a user's profile picture.
  /// </summary>
  public delegate void UserPictureUrlCallback(string pictureUrl);
}
