/*
 * Window a re-login was started from.
 */
public enum LoginFrom
{
    LoginWindow = 0,
    MainWindow,
}
