//GameOver(type): 0成功 1撞车 2速度过低 3星星不足 4掉落
public enum RollercoasterPlay3GameOverResultType
{
    crush = 1,
}
