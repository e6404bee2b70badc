// One line of the server's daily list: a date (yyyyMMdd) and its description.
public class DailyCustomItem
{
    public string Date;
    public string Description;

    public DailyCustomItem(string date, string description)
    {
        Date = date;
        Description = description;
    }
}
