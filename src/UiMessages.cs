/*
 * Shows message boxes for errors, information, exclamations, warnings, questions and general
 * prompts, and exposes lookups on the wrapped message bundle. Most methods turn a caption key and
 * a message key into text through the private localize helpers. They may then insert one or two
 * arguments with String.Format and pass the result to MessageBox.Show with a fixed icon and the OK
 * button. Question and general prompts return the DialogResult so callers can branch on the user's
 * choice. Overloads taking plain message strings show that text as given.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace IXVAVIO {
  public class UiMessages
  {
    /// <summary>
    /// Every localized string comes from this bundle. It is set once in the constructor and never
    /// replaced.
    /// </summary>
    private MessageBundle _pBundle;

    public UiMessages(MessageBundle pBundle) {
      _pBundle = pBundle;
    }
    
    /// <summary>
    /// ex and param fill {0} and {1} in the localized message. String.Format throws FormatException
    /// if the text refers to a higher index.
    /// </summary>
    public void showError(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, String ex, String param) {
      String captionText = localize(caption);
      String msgText = String.Format(localize(msg), ex, param);
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
    }
    public void showError(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, Exception ex, String param) {
      String captionText = localize(caption);
      // Only the exception's Message is shown, not its type or stack trace, and ex must not be
      // null.
      String msgText = String.Format(localize(msg), ex.Message, param);
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
    }
    public void showError(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, Exception ex) {
      String captionText = localize(caption);
      String msgText = String.Format(localize(msg), ex.Message);
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                                    
    }
    public void showError(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, FilteredKeyValue msg, Object param) {
      String captionText = localize(caption);
      // The looked-up value passes through the FilteredKeyValue's own filter before param fills
      // {0}. param must not be null because ToString is called on it.
      String msgText = String.Format(localize(msg), param.ToString());
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                                    
    }
    public void showError(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, Object param) {
      String captionText = localize(caption);
      String msgText = String.Format(localize(msg), param.ToString());
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                                    
    }
   
    
    public void showError(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, FilteredKeyValue msg) {
      String captionText = localize(caption);
      // No String.Format here, so any braces in the localized text appear literally.
      String msgText = localize(msg);
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                  
    }
    public void showError(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg) {
      String captionText = localize(caption);
      String msgText = localize(msg);
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                  
    }
    /// <summary>
    /// The message is shown exactly as passed; only the caption is looked up.
    /// </summary>
    public void showError(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, String localizedMsg) {
      String captionText = localize(caption);
      System.Windows.Forms.MessageBox.Show(pParent, localizedMsg, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                                    
    }
    public void showError(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, Exception ex) {
      String captionText = localize(caption);
      // The exception text is shown as is, without lookup or formatting.
      System.Windows.Forms.MessageBox.Show(pParent, ex.Message, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                  
    }
    
    
    public void showInfo(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, Object param) {
      String captionText = localize(caption);
      String msgText = String.Format(localize(msg), param.ToString());
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
    }
    public void showInfo(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg) {
      String captionText = localize(caption);
      String msgText = localize(msg);
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
    }
    
    /// <summary>
    /// Same as showInfo with a parameter, except for the Exclamation icon.
    /// </summary>
    public void showExclamation(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, Object param) {
      String captionText = localize(caption);
      String msgText = String.Format(localize(msg), param.ToString());
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
    }
    public void showExclamation(IWin32Window pParent, CaptionKey caption, MessageKey msg) {
      String captionText = localize(caption);
      String msgText = localize(msg);
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
    }

    public void showWarning(System.Windows.Forms.IWin32Window pParent, String caption, String message) {
      // Neither caption nor message is looked up. The icon is Exclamation, the same one the
      // showExclamation overloads use.
      System.Windows.Forms.MessageBox.Show(pParent, message, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
    }
    public void showWarning(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey message) {
      String captionText = localize(caption);
      String msgText = localize(message);
      System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
    }
    
    public DialogResult showQuestion(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, MessageBoxButtons buttons, Object param) { 
      String captionText = localize(caption);
      String msgText = String.Format(localize(msg), param.ToString());
      // The caller chooses the buttons, and the returned DialogResult tells which one was pressed.
      return System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, buttons, System.Windows.Forms.MessageBoxIcon.Question);
    }
    public DialogResult showQuestion(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, MessageBoxButtons buttons) {
      String captionText = localize(caption);
      String msgText = localize(msg);
      return System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, buttons, System.Windows.Forms.MessageBoxIcon.Question);
    }
   
    
    public DialogResult showMessage(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, MessageBoxProps props) { 
      String captionText = localize(caption);
      String msgText = localize(msg);
      
      // Buttons, icon and default button all come from props. The message is not formatted, so it
      // takes no arguments.
      return System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, props.buttons, props.icon, props.defaultButton);
    }
    
    public DialogResult showMessage(System.Windows.Forms.IWin32Window pParent, CaptionKey caption, MessageKey msg, MessageBoxIcon icon, MessageBoxButtons buttons, Object param) { 
      String captionText = localize(caption);
      // Unlike the props overload, this one formats one argument into {0} and leaves the default
      // button to MessageBox.
      String msgText = String.Format(localize(msg), param.ToString());
      
      return System.Windows.Forms.MessageBox.Show(pParent, msgText, captionText, buttons, icon);
    }
      

    /// <summary>
    /// The public lookups pass straight through to the bundle, with no key filtering.
    /// </summary>
    public String getLocalizedString(String messageKey, ActiveLocale locale) {
      return _pBundle.getLocalizedString(messageKey, locale);
    }
    public String getLocalizedString(String messageKey, CultureInfo locale) {
      return _pBundle.getLocalizedString(messageKey, locale);
    }
    public String getLocalizedString(String messageKey) {
      return _pBundle.getLocalizedString(messageKey);
    }
    
    public MessageBundle getMessageBundle() {
      return _pBundle;
    }

    /// <summary>
    /// Looks up the text under the key's localization key, then lets the key filter it before use.
    /// The overloads without a culture leave the choice of culture to the bundle.
    /// </summary>
    private String localize(FilteredKeyValue key, System.Globalization.CultureInfo locale) {
      return key.filterLocalizedValue(_pBundle.getLocalizedString(key.getLocalizationKey(), locale));
    }
    private String localize(FilteredKeyValue key) {
      return key.filterLocalizedValue(_pBundle.getLocalizedString(key.getLocalizationKey()));
    }
    private String localize(String messageKey, System.Globalization.CultureInfo locale) {
      return _pBundle.getLocalizedString(messageKey, locale);
    }
    private String localize(String messageKey) {
      return _pBundle.getLocalizedString(messageKey);
    }
  }
}
