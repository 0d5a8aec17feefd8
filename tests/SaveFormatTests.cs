using Xunit;

public class SaveFormatTests
{
    [Fact]
    public void RecordTypesKeepTheirStoredNumbers()
    {
        // Saves store RGDType as a number; the explicit values are the file format.
        Assert.Equal(25, (int)RGDType.Block_Reciever);
    }
}
