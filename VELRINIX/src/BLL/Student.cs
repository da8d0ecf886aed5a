namespace VELRINIX.BLL
{
    /// <summary>
    /// 测试方法Method6返回给页面的对象
    /// </summary>
    public class Student
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
