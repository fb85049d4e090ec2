namespace net.fendenor.ginrummy {
  /// <summary>
  /// Which login is running; NO_PROGRESS when none is.
  /// </summary>
  public enum LoginInprogressType {
    NO_PROGRESS
  };
}
