/// <summary>
/// The free user's maths age check: the age range from the remote config and the result the
/// registration scene reads (5 = outside the range, 6 = verified).
/// </summary>
public class RemindLessonsForFreeUser
{
    public static int minAge;
    public static int maxAge;
    public static int verifyStep;
}
