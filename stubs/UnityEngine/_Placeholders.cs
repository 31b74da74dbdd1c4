namespace UnityEngine {







     

   
    
     
   
    
     
      
     
   
 
 
}
