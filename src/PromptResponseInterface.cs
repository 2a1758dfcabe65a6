/*
 * Callback contract for passing back a yes-or-no answer to a prompt.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface PromptResponseInterface : IEventSystemHandler {
	void PromptResponse(bool response);
}
