/// <summary>
/// Abstract base with empty virtual show, hide and update hooks for subclasses to override;
/// OnShow's argument array defaults to null.
/// </summary>
public abstract class Panel_Base
{
    public virtual void OnShow(object[] objs = null)
    {
    }

    public virtual void OnHide()
    {
    }

    public virtual void OnUpdate(float dt)
    {
    }

    
}
