/*
 * Base for one step of a DispatchTaskChain: NextTask runs the linked next task or tells the chain
 * it finished, and OnError records DispatchedHeroList as failed, then advances.
 */
using System.Collections.Generic;

public abstract class SingleBaseDispatchTask
{
	public SingleBaseDispatchTask nextTask;
	public DispatchTaskChain	  myTaskChain;
	
	public abstract List<Hero>	DispatchedHeroList
	{
		get;
	}
	
	public abstract void Run();
	
	public virtual void NextTask()
	{
		if(nextTask != null)
		{
			nextTask.Run();
		}
		else if(myTaskChain != null)
		{
			myTaskChain.OnAllTaskFinished();
		}
	}
	
	public virtual void OnError()
	{
		if(myTaskChain != null)
		{
			myTaskChain.OnTaskFailed(DispatchedHeroList);
		}
		
		NextTask();
	}
}
